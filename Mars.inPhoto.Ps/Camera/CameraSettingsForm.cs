/*
 * Builds a two-column table of a zoom slider and one drop-down per entry in Rows, filled from
 * ParametersData.Choices. User changes go straight to the camera through SetParam and the zoom
 * handler, and RefreshValues reads the camera's ParametersData back into the controls. While
 * refreshing is set, control events caused by a refresh are not echoed back to the camera; with no
 * camera connected, both directions do nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Id = Mars.inPhoto.Ps.Camera.ParametersData.ParametersId;

namespace Mars.inPhoto.Ps.Camera
{
    /// <summary>
    /// Sets the connected camera's parameters; shows what the camera reports back.
    /// </summary>
    internal class CameraSettingsForm : Form
    {
        /// <summary>
        /// Caption and parameter for each drop-down, in display order; every id here must have an
        /// entry in ParametersData.Choices, or the constructor's lookup throws.
        /// </summary>
        static readonly KeyValuePair<string, Id>[] Rows =
        {
            new KeyValuePair<string, Id>("ISO", Id.ISOSpeed_id),
            new KeyValuePair<string, Id>("White balance", Id.WhiteBalance_id),
            new KeyValuePair<string, Id>("Metering", Id.MeteringType_id),
            new KeyValuePair<string, Id>("Focusing zone", Id.FocusingZone_id),
            new KeyValuePair<string, Id>("Exposure comp.", Id.ExpComp_id),
            new KeyValuePair<string, Id>("Av", Id.Av_id),
            new KeyValuePair<string, Id>("Tv", Id.Tv_id),
            new KeyValuePair<string, Id>("Flash", Id.FlashMode_id),
            new KeyValuePair<string, Id>("Flash comp.", Id.FlashComp_id),
            new KeyValuePair<string, Id>("Flash power", Id.FlashPower_id),
            new KeyValuePair<string, Id>("Red-eye correction", Id.RedEyeComp_id),
            new KeyValuePair<string, Id>("Resolution", Id.Resolution_id),
            new KeyValuePair<string, Id>("Quality", Id.ImageQuality_id),
        };

        readonly ApplicationController controller;
        readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(6) };
        readonly TrackBar zoom = new TrackBar { Dock = DockStyle.Fill, TickFrequency = 1 };
        readonly Dictionary<Id, ComboBox> boxes = new Dictionary<Id, ComboBox>();
        bool refreshing;

        public CameraSettingsForm(ApplicationController controller)
        {
            this.controller = controller;
            Text = "Camera settings";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Location = new Point(40, 40);
            ClientSize = new Size(320, 440);

            AddRow("Zoom", zoom);
            zoom.ValueChanged += (s, e) =>
            {
                if (!refreshing && controller.Camera != null)
                    controller.Zoom = zoom.Value;
            };

            foreach (var row in Rows)
            {
                var id = row.Value;
                var box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
                box.Items.AddRange(ParametersData.Choices[id]);
                // id and box are locals of this iteration, so each handler sets its own parameter.
                box.SelectedIndexChanged += (s, e) => SetParam(id, (string)box.SelectedItem);
                boxes[id] = box;
                AddRow(row.Key, box);
            }

            Controls.Add(table);
            // Loads the current values, with refreshing set so this first fill sends nothing back.
            RefreshValues();
        }

        void AddRow(string caption, Control input)
        {
            // The table has two columns, so each label and its input fill one row.
            table.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(input);
        }

        void SetParam(Id id, string value)
        {
            var camera = controller.Camera;
            if (refreshing || camera == null)
                return;

            camera.SetParam(id, value);
            // Red-eye has a single box, and its value is sent to the lamp setting too.
            if (id == Id.RedEyeComp_id)
                camera.SetParam(Id.RedEyeLamp_id, value);
        }

        public void RefreshValues()
        {
            var camera = controller.Camera;
            if (camera == null)
                return;

            refreshing = true;
            var data = camera.ParametersData;
            // Maximum is set before Value because a TrackBar rejects a value outside its range;
            // the value is also clamped, e.g. a reported zoom of 12 with MaxZoom 8 shows 8, and an
            // unparsable zoom reads as 0.
            zoom.Maximum = data.MaxZoom;
            zoom.Value = Math.Max(0, Math.Min(data.Zoom_Gui, data.MaxZoom));
            foreach (var pair in boxes)
                pair.Value.SelectedItem = data.Get(pair.Key);
            refreshing = false;
        }

        public void SetLocked(bool locked)
        {
            // The zoom slider sits in the table, so locking disables it along with the drop-downs.
            table.Enabled = !locked;
        }
    }
}
