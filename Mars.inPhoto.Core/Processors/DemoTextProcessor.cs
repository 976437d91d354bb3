/*
 * A processor that draws its Text onto each frame's preview bitmap through
 * DrawingUtils.DrawDemoText.
 */
namespace Mars.inPhoto.Core.Processors
{
    using Mars.Common.Tools;
    using Mars.inPhoto.Core.Processing;

    public class DemoTextProcessor : ProcessorBase
    {
        public string Text { get; set; }

        public override void Process(ProcessorContext context)
        {
            DrawingUtils.DrawDemoText(context.Preview, this.Text);
        }
    }
}
