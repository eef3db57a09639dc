/*
 * Shows one ink stroke's packet data in three views: a drop-down of the packet properties the
 * stroke carries, a text list of the chosen property's values, and a line graph of them. Setting
 * Stroke rebuilds the drop-down from the stroke's packet description and keeps the current
 * property selected. Picking an entry sets StrokeProperty, which refills the text and invalidates
 * the graph panel. The graph is drawn only in that panel's Paint handler, which reads the same
 * stroke and property fields as the text list.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Ink;

namespace GALROREN.Ink
{
    public partial class StrokeAnalyzerForm : System.Windows.Forms.Form
	{
        #region variables

        /// <summary>
        /// Null means no stroke; the refresh methods and the Paint handler check for it before
        /// reading packet data.
        /// </summary>
        private Stroke m_stroke = null;
        /// <summary>
        /// Starts as X, so a newly set stroke shows its X values until another property is chosen.
        /// </summary>
        private Guid m_property = PacketProperty.X;
        /// <summary>
        /// Keys are packet property Guids and values are display names; UpdateStroke reads it for
        /// each Guid in a stroke.
        /// </summary>
        private Hashtable m_parameterMap;

        private System.Windows.Forms.Panel controlPanel;
        private System.Windows.Forms.RichTextBox strokeTextBox;
        private System.Windows.Forms.ComboBox parameterComboBox;
        private System.Windows.Forms.Panel graphPanel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region constructor
        public StrokeAnalyzerForm()
		{
            InitializeComponent();
            // The map must exist before UpdateStroke reads it, although with no stroke yet that
            // call only clears the list and the graph.
            BuildParameterMap();
            UpdateStroke();
        }
        #endregion

        #region properties
        public Stroke Stroke
        {
            get
            {
                return m_stroke;
            }
            set
            {
                // Any assignment rebuilds the drop-down, even of the same stroke, and null clears
                // the list, text and graph.
                m_stroke = value;
                UpdateStroke();
            }
        }

        public Guid StrokeProperty
        {
            get
            {
                return m_property;
            }
            set
            {
                // The Guid is stored without checking that the current stroke carries that
                // property.
                m_property = value;
                // Invalidating makes the graph panel repaint for the newly chosen property.
                graphPanel.Invalidate();
                UpdateStrokeText();
            }
        }
        #endregion

        #region private methods

        private void UpdateStrokeText()
        {
            // The heading matches the designer's initial text, so with no stroke the box reads
            // only "Stroke Data:"; values 5 and 9 give "Stroke Data:\n5\n9".
            System.Text.StringBuilder text = new System.Text.StringBuilder("Stroke Data:");
            if (null != Stroke)
            {
                foreach (int value in Stroke.GetPacketValuesByProperty(StrokeProperty))
                    text.Append("\n").Append(value);
            }
            strokeTextBox.Text = text.ToString();
        }

        private void UpdateStroke()
        {
            if (null == Stroke)
            {
                // Clearing the data source empties the list so no property of a previous stroke
                // stays selectable.
                parameterComboBox.DataSource = null;
                graphPanel.Invalidate();
                UpdateStrokeText();                
            }
            else
            {
                // Holds one StrokeParameter per Guid, in packet description order, and becomes the
                // drop-down's data source.
                ArrayList sp = new ArrayList();
            
                foreach (Guid guid in Stroke.PacketDescription)
                {
                    if (false == m_parameterMap.ContainsKey(guid))
                    {
                        // Unmapped Guids are only reported on the console; the loop still adds
                        // them.
                        System.Console.WriteLine("Is it status? " + (guid == PacketProperty.PacketStatus));
                        System.Console.WriteLine("Ooops!  What up: " + guid);
                    }
                    // An unmapped property still gets an entry; the Hashtable indexer returns null
                    // for a missing key, so that entry has a null Name and shows blank in the
                    // list.
                    sp.Add(new StrokeParameter((string)m_parameterMap[guid], guid));
                }
                // The items must be bound before SelectedValue can pick one of them by Guid.
                parameterComboBox.DataSource = sp;
                // Keeps the previously chosen property selected across strokes; if the new stroke
                // lacks it, the selection does not match any item.
                parameterComboBox.SelectedValue = StrokeProperty;
                graphPanel.Invalidate();
                UpdateStrokeText();
            }
        }
        #endregion

        #region helper methods

        /// <summary>
        /// Maps each known packet property Guid to the name shown in the drop-down.
        /// </summary>
        private void BuildParameterMap()
        {
            // Each call replaces the map with a new Hashtable.
            m_parameterMap = new Hashtable();
            m_parameterMap[PacketProperty.X] = "X values";
            m_parameterMap[PacketProperty.Y] = "Y values";
            m_parameterMap[PacketProperty.Z] = "Z values";
            m_parameterMap[PacketProperty.AltitudeOrientation] = "Altitude Orientation";
            m_parameterMap[PacketProperty.AzimuthOrientation] = "Azimuth Orientation";
            m_parameterMap[PacketProperty.TwistOrientation] = "Twist Orientation";
            m_parameterMap[PacketProperty.XTiltOrientation] = "X-Tilt Orientation";
            m_parameterMap[PacketProperty.YTiltOrientation] = "Y-Tilt Orientation";
            m_parameterMap[PacketProperty.NormalPressure] = "Normal Pressure";
            m_parameterMap[PacketProperty.ButtonPressure] = "Button Pressure";
            m_parameterMap[PacketProperty.TangentPressure] = "Tangent Pressure";
            m_parameterMap[PacketProperty.PitchRotation] = "Pitch Rotation";
            m_parameterMap[PacketProperty.RollRotation] = "Roll Rotation";
            m_parameterMap[PacketProperty.YawRotation] = "Yaw Rotation";
            m_parameterMap[PacketProperty.TimerTick] = "Timer Tick";
            m_parameterMap[PacketProperty.PacketStatus] = "Packet Status";
        }
        #endregion

        #region overrides
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only a true disposing argument releases the designer components.
            if( disposing && components != null )
                components.Dispose();
            base.Dispose( disposing );
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.controlPanel = new System.Windows.Forms.Panel();
            this.parameterComboBox = new System.Windows.Forms.ComboBox();
            this.strokeTextBox = new System.Windows.Forms.RichTextBox();
            this.graphPanel = new System.Windows.Forms.Panel();
            this.controlPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // controlPanel
            // 
            this.controlPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                       this.parameterComboBox});
            this.controlPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.controlPanel.Name = "controlPanel";
            this.controlPanel.Size = new System.Drawing.Size(520, 40);
            this.controlPanel.TabIndex = 5;
            // 
            // parameterComboBox
            // 
            this.parameterComboBox.DisplayMember = "Name";
            this.parameterComboBox.Location = new System.Drawing.Point(136, 8);
            this.parameterComboBox.MaxDropDownItems = 15;
            this.parameterComboBox.Name = "parameterComboBox";
            this.parameterComboBox.Size = new System.Drawing.Size(184, 21);
            this.parameterComboBox.TabIndex = 1;
            this.parameterComboBox.Text = "Choose Parameter";
            this.parameterComboBox.ValueMember = "Guid";
            this.parameterComboBox.SelectionChangeCommitted += new System.EventHandler(this.parameterComboBox_SelectionChangeCommitted);
            // 
            // strokeTextBox
            // 
            this.strokeTextBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.strokeTextBox.Location = new System.Drawing.Point(0, 40);
            this.strokeTextBox.Name = "strokeTextBox";
            this.strokeTextBox.Size = new System.Drawing.Size(100, 270);
            this.strokeTextBox.TabIndex = 6;
            this.strokeTextBox.Text = "Stroke Data:";
            // 
            // graphPanel
            // 
            this.graphPanel.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.graphPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.graphPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.graphPanel.Location = new System.Drawing.Point(100, 40);
            this.graphPanel.Name = "graphPanel";
            this.graphPanel.Size = new System.Drawing.Size(420, 270);
            this.graphPanel.TabIndex = 7;
            this.graphPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.StrokeAnalyzer_Paint);
            // 
            // StrokeAnalyzerForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(520, 310);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.graphPanel,
                                                                          this.strokeTextBox,
                                                                          this.controlPanel});		
            this.Name = "StrokeAnalyzerForm";
            this.controlPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region helper methods
        /// <summary>
        /// For an empty array min stays int.MaxValue and max stays int.MinValue, so min is greater
        /// than max. Example: {3, -1, 7} gives min -1 and max 7.
        /// </summary>
        private void FindDataRange(int[] data, out int min, out int max)
        {
            min = int.MaxValue;
            max = int.MinValue;            

            // One pass finds both bounds.
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < min) min = data[i];
                if (data[i] > max) max = data[i];
            }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Graphs the chosen property's values across the panel, scaled to their range.
        /// </summary>
        private void StrokeAnalyzer_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (null == Stroke)
                return;
            int[] data = Stroke.GetPacketValuesByProperty(StrokeProperty);
            // Zero or one value draws nothing, because DrawLines needs at least two points and the
            // x spacing below divides by Length - 1.
            if (data.Length < 2)
                return;
            int min, max;
            FindDataRange(data, out min, out max);
            // Subtracting one keeps the last point on the last visible pixel column and row.
            int width = graphPanel.ClientSize.Width - 1, height = graphPanel.ClientSize.Height - 1;
            Point[] points = new Point[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                // With width 419, height 269 and values {0, 5, 10}, x is 0, 209, 419 and y is 269,
                // 135, 0, so larger values sit higher. The long cast keeps the product from
                // overflowing int. Math.Max(1, ...) avoids dividing by zero when all values are
                // equal, which puts every point on the bottom row.
                points[i] = new Point(i * width / (data.Length - 1),
                    height - (int)((long)(data[i] - min) * height / Math.Max(1, max - min)));
            }
            // Pens.Blue is a shared stock pen and is not disposed here.
            e.Graphics.DrawLines(Pens.Blue, points);
        }

        private void parameterComboBox_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            // SelectedValue is the Guid of the chosen StrokeParameter because ValueMember is
            // "Guid".
            StrokeProperty = (Guid) parameterComboBox.SelectedValue;
        }   
        #endregion
             }
}
