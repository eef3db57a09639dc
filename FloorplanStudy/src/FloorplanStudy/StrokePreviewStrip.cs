/*
 * Shows image files as a strip of thumbnails and opens a full view of one when it is clicked.
 * addImage adds each image to m_images and to the ImageList behind the ListView in the same order,
 * so a list index finds its image. One ImageViewForm is shared by every click and is disposed here
 * along with the loaded images.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GALROREN.Ink.FloorplanStudy
{
	/// <summary>
	/// This control displays a strip of thumbnails for images the user created during the instructions
	/// </summary>
	public class StrokePreviewStrip : UserControl
	{
		/// <summary>
		/// Loaded images in thumbnail order; this control owns them and disposes them.
		/// </summary>
		private ArrayList				m_images			= new ArrayList();
		private ImageViewForm			m_imageViewer;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ListView imageListView;
		private System.ComponentModel.IContainer components;
		
		// --------------- Public Interface ---------------
		public StrokePreviewStrip()
		{
			InitializeComponent();

			m_imageViewer = new ImageViewForm();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				m_imageViewer.Dispose();
				// The loaded images lock their files until they are disposed.
				foreach (Image image in m_images)
					image.Dispose();
			}
			base.Dispose( disposing );
		}

		public void addImage(string imageToLoad)
		{
			// if the string is empty then do nothing
			if (imageToLoad != "")
			{
				// Load the image
				Image imageFromFile = Image.FromFile(imageToLoad);
				m_images.Add(imageFromFile);
				imageList.Images.Add(imageFromFile);
				imageListView.BeginUpdate();
				// The new item points at the thumbnail just appended, whose index also matches its
				// position in m_images.
				imageListView.Items.Add(null, imageList.Images.Count - 1);
				imageListView.EndUpdate();
			}
		}
		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.imageListView = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList.ImageSize = new System.Drawing.Size(100, 100);
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// imageListView
			// 
			this.imageListView.Activation = System.Windows.Forms.ItemActivation.OneClick;
			this.imageListView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imageListView.GridLines = true;
			this.imageListView.LargeImageList = this.imageList;
			this.imageListView.MultiSelect = false;
			this.imageListView.Name = "imageListView";
			this.imageListView.Size = new System.Drawing.Size(520, 168);
			this.imageListView.TabIndex = 1;
			this.imageListView.Resize += new System.EventHandler(this.imageListView_Resize);
			this.imageListView.ItemActivate += new System.EventHandler(this.imageListView_ItemActivate);
			// 
			// StrokePreviewStrip
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.imageListView});
			this.Name = "StrokePreviewStrip";
			this.Size = new System.Drawing.Size(520, 168);
			this.ResumeLayout(false);

		}
		#endregion

		private void imageListView_Resize(object sender, System.EventArgs e)
		{
			// The height minus 5 is clamped to 50..256 and thumbnails are 4:3; for example, height
			// 168 gives 163x122, and height 30 gives 50x37.
			int nSize = Math.Max(50, Math.Min(Height - 5, 256));
			imageList.ImageSize = new Size(nSize, (int)(nSize*0.75));
		}

		private void imageListView_ItemActivate(object sender, System.EventArgs e)
		{
			// MultiSelect is off, so the first selected index is the activated item.
			m_imageViewer.Image = (Image)m_images[imageListView.SelectedIndices[0]];
			m_imageViewer.Show();
		}
	}
}
