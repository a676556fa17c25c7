/*
 * Windows Forms dialog that reads the message log through ClientServicesConfigClass, filters it by
 * the combo box text and shows it in a grid with four hand-built columns. The constructor, the
 * filter combo box, the refresh button and the F5 key each call LoadLogData, which creates a new
 * config object and reloads the log every time. The refresh button is owner-drawn as a round icon
 * whose shade follows hover and press. LogItem pairs a description with a file name and shows the
 * description when listed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SoldaLia
{
    public class LogForm : Form
    {
        /// <summary>
        /// Replaced by a new instance on each LoadLogData call.
        /// </summary>
        private ClientServicesConfigLib.ClientServicesConfigClass config;

        public LogForm()
        {
            // Must run before LoadLogData, which reads FilterComboBox and LogGridView created
            // here; at this point the combo box text is empty, so every message is shown.
            InitializeComponent();

            config = new ClientServicesConfigLib.ClientServicesConfigClass();
            LoadLogData();
        }

        [ExcludeFromCodeCoverage]
        private void LoadLogData()
        {
            // The finally block restores the cursor even if loading throws, but the exception
            // still reaches the caller.
            Cursor = Cursors.WaitCursor;

            try
            {
                config = new ClientServicesConfigLib.ClientServicesConfigClass();
                config.LoadMessageLog();

                List<ClientServicesConfigLib.MessageClass> logs;

                // Matches the exact combo box text; "All Logs", empty text or any other value
                // falls through to the unfiltered branch. MessageType is compared
                // case-sensitively.
                if (FilterComboBox.Text == "Errors")
                {
                    logs = config.MessagesList.Where(ml => ml.MessageType == "Error").ToList();
                }
                else if (FilterComboBox.Text == "Logs")
                {
                    logs = config.MessagesList.Where(ml => ml.MessageType == "Log").ToList();
                }
                else
                {
                    logs = config.MessagesList.ToList();
                }

                // Clearing after binding removes columns from an earlier load or generated on
                // binding, so each call ends with only the four columns added below.
                LogGridView.DataSource = logs;
                LogGridView.AutoGenerateColumns = false;
                LogGridView.Columns.Clear();

                DataGridViewColumn column = new DataGridViewColumn();

                // DataPropertyName must match a MessageClass property name, or the column stays
                // blank.
                column.DataPropertyName = "DBDescription";
                column.HeaderText = "DB Description";
                column.Name = "DBDescription";
                column.Width = 105;
                column.CellTemplate = new DataGridViewTextBoxCell();
                LogGridView.Columns.Add(column);

                column = new DataGridViewColumn();
                column.DataPropertyName = "MessageDate";
                column.HeaderText = "Log Date";
                column.Name = "MessageDate";
                // Month-first date with a 12-hour clock and an AM/PM designator.
                column.DefaultCellStyle.Format = "MM/dd/yyyy hh:mm:ss tt";
                column.Width = 150;
                column.CellTemplate = new DataGridViewTextBoxCell();
                LogGridView.Columns.Add(column);

                column = new DataGridViewColumn();
                column.DataPropertyName = "MessageType";
                column.HeaderText = "Log Type";
                column.Name = "MessageType";
                column.Width = 40;
                column.CellTemplate = new DataGridViewTextBoxCell();
                LogGridView.Columns.Add(column);

                column = new DataGridViewColumn();
                column.DataPropertyName = "MessageDetails";
                column.HeaderText = "Message";
                column.Name = "MessageDetails";
                column.Width = 424;
                column.CellTemplate = new DataGridViewTextBoxCell();
                LogGridView.Columns.Add(column);


                // Here column still refers to the MessageDetails column, so only it sizes to its
                // cell contents, overriding its width of 424.
                column.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCellsExceptHeader;
                LogGridView.ScrollBars = ScrollBars.Both;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void LogForm_Load(object sender, EventArgs e)
        {
        }

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Changing the filter rereads the log from its source, not just the loaded list.
        /// </summary>
        private void FilterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadLogData();
        }

        private void LogFileCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadLogData();
        }

        [ExcludeFromCodeCoverage]
        private void RefreshBtn_Click(object sender, EventArgs e)
        {
            LoadLogData();
        }

        [ExcludeFromCodeCoverage]
        private void RefreshBtn_Paint(object sender, PaintEventArgs e)
        {
            // Clearing with the form's back colour wipes the default button drawing, so only the
            // custom round button remains.
            Graphics g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.Clear(BackColor);
            Color fillColor = Color.FromArgb(225, 225, 225);

            // Hover and press are read from the live mouse state at paint time: pressed is darkest
            // (190), hover is 208, otherwise 225.
            if (RefreshBtn.ClientRectangle.Contains(RefreshBtn.PointToClient(Control.MousePosition)))
            {
                if (Control.MouseButtons == MouseButtons.Left)
                {
                    fillColor = Color.FromArgb(190, 190, 190);
                }
                else
                {
                    fillColor = Color.FromArgb(208, 208, 208);
                }
            }

            // Uses the smaller side minus one so the outline fits; a 24 by 24 button gives a
            // diameter of 23.
            float diameter = Math.Min(RefreshBtn.ClientSize.Width, RefreshBtn.ClientSize.Height) - 1;

            using (SolidBrush fill = new SolidBrush(fillColor))
            {
                g.FillEllipse(fill, 0, 0, diameter, diameter);
            }

            // The focus ring appears only when the button is focused and the form shows keyboard
            // focus cues.
            if (RefreshBtn.Focused && ShowFocusCues)
            {
                using (Pen focusPen = new Pen(SystemColors.Highlight))
                {
                    g.DrawEllipse(focusPen, 0, 0, diameter, diameter);
                }
            }

            Color iconColor = Color.FromArgb(55, 55, 55);
            float center = diameter / 2;
            // With diameter 23: center 11.5, icon radius 4.6, arrow size 2.99 and pen width 1.84.
            float iconRadius = diameter * 0.2f;
            float iconArrowSize = diameter * 0.13f;
            // The arc starts at -10 degrees and sweeps 290, so it ends at 280 degrees, where the
            // arrowhead sits.
            double arrowAngle = 280 * Math.PI / 180;

            using (Pen iconPen = new Pen(iconColor, diameter * 0.08f))
            {
                g.DrawArc(iconPen, center - iconRadius, center - iconRadius, iconRadius * 2, iconRadius * 2, -10, 290);
            }

            float cosAngle = (float)Math.Cos(arrowAngle);
            float sinAngle = (float)Math.Sin(arrowAngle);

            // Point on the arc's end: cos 280 is about 0.174 and sin 280 about -0.985, giving
            // roughly (12.3, 7.0) for diameter 23.
            var cx = center + iconRadius * cosAngle;
            var cy = center + iconRadius * sinAngle;
            var arrowSize = iconArrowSize * 0.85f;

            // The first vertex lies along the tangent (-sin, cos); the other two lie on the radius
            // either side of the arc end, so the tip points along the arc's direction.
            PointF[] arrow =
            {
                new PointF(cx - sinAngle * iconArrowSize, cy + cosAngle * iconArrowSize),
                new PointF(cx + cosAngle * arrowSize, cy + sinAngle * arrowSize),
                new PointF(cx - cosAngle * arrowSize, cy - sinAngle * arrowSize)
            };

            using (SolidBrush fill = new SolidBrush(iconColor))
            {
                g.FillPolygon(fill, arrow);
            }
        }

        private void LogForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so F5 reaches this handler even when a child control
            // has focus.
            if (e.KeyCode == Keys.F5)
            {
                LoadLogData();
            }
        }

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///  <see langword="true"/> if managed resources should be disposed; otherwise, <see langword="false"/>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LogForm));
            LogGridView = new DataGridView();
            CloseBtn = new Button();
            FilterComboBox = new ComboBox();
            label1 = new Label();
            components = new Container();
            RefreshBtn = new Button();
            RefreshToolTip = new ToolTip(components);
            ((ISupportInitialize)LogGridView).BeginInit();
            SuspendLayout();
            // 
            // LogGridView
            // 
            LogGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            LogGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            LogGridView.Location = new Point(12, 41);
            LogGridView.Name = "LogGridView";
            LogGridView.RowHeadersVisible = false;
            LogGridView.Size = new Size(690, 526);
            LogGridView.TabIndex = 0;
            // 
            // CloseBtn
            // 
            CloseBtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            CloseBtn.Location = new Point(629, 579);
            CloseBtn.Name = "CloseBtn";
            CloseBtn.Size = new Size(75, 23);
            CloseBtn.TabIndex = 1;
            CloseBtn.Text = "Close";
            CloseBtn.UseVisualStyleBackColor = true;
            CloseBtn.Click += CloseBtn_Click;
            // 
            // FilterComboBox
            // 
            FilterComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            FilterComboBox.Cursor = Cursors.Default;
            FilterComboBox.FormattingEnabled = true;
            FilterComboBox.Items.AddRange(new object[] { "All Logs", "Errors", "Logs" });
            FilterComboBox.Location = new Point(553, 12);
            FilterComboBox.Name = "FilterComboBox";
            FilterComboBox.Size = new Size(149, 21);
            FilterComboBox.TabIndex = 2;
            FilterComboBox.SelectedIndexChanged += FilterComboBox_SelectedIndexChanged;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Cursor = Cursors.Default;
            label1.Location = new Point(506, 18);
            label1.Name = "label1";
            label1.Size = new Size(29, 13);
            label1.TabIndex = 3;
            label1.Text = "Filter";
            // 
            // RefreshBtn
            // 
            RefreshBtn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            RefreshBtn.AccessibleName = "Refresh logs";
            RefreshBtn.Cursor = Cursors.Hand;
            RefreshBtn.FlatAppearance.BorderSize = 0;
            RefreshBtn.FlatStyle = FlatStyle.Flat;
            RefreshBtn.Location = new Point(474, 11);
            RefreshBtn.Name = "RefreshBtn";
            RefreshBtn.Size = new Size(24, 24);
            RefreshBtn.TabIndex = 4;
            RefreshToolTip.SetToolTip(RefreshBtn, "Refresh logs (F5)");
            RefreshBtn.Click += RefreshBtn_Click;
            RefreshBtn.Paint += RefreshBtn_Paint;
            // 
            // LogForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(714, 614);
            Controls.Add(RefreshBtn);
            Controls.Add(label1);
            Controls.Add(FilterComboBox);
            Controls.Add(CloseBtn);
            Controls.Add(LogGridView);
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Name = "LogForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Log Details";
            Load += LogForm_Load;
            KeyDown += LogForm_KeyDown;
            ((ISupportInitialize)LogGridView).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        private IContainer components;
        private DataGridView LogGridView;
        private Button CloseBtn;
        private ComboBox FilterComboBox;
        private Label label1;
        private Button RefreshBtn;
        private ToolTip RefreshToolTip;
    }

    /// <summary>
    /// ToString returns Description, so list controls display the description, not the file name.
    /// </summary>
    public class LogItem
    {
        public string FileName;
        public string Description;

        public LogItem(string description, string filename)
        {
            FileName = filename;
            Description = description;
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
