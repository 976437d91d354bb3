// The settings and WinForms state are process-wide: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
