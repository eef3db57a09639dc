/*
 * A Windows Forms program that takes a participant through a list of drawing instructions, shows
 * each instruction's text above a scenario background image, and saves the pen ink as one GIF per
 * instruction. Main reads the command-line arguments, loads the instruction set (with an optional
 * image list), checks the output folder and runs the form. When the form loads, it asks for a user
 * name and creates a subfolder for that user, which becomes the output path. Each Done click saves
 * the ink, advances the shared index, swaps the background and refreshes the text. After the last
 * instruction the form closes.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Ink;
using GALROREN.Ink.FloorplanStudy;
namespace GALROREN.Ink
{
	public partial class UserEntryForm : System.Windows.Forms.Form
	{
		private UserEntryInstructionSet m_instructionSet = null;
		private string m_userName = null;
		private string m_outputPath = null;
		/// <summary>
		/// Shared index into both Instructions and ImageNames, read by CurrentInstruction,
		/// CurrentImageName and UpdateInstruction. It reaches Instructions.Count only just before
		/// the form closes.
		/// </summary>
		private int m_currentIndex=0;
		/// <summary>
		/// Folder of the scenario images: the ImageFolder setting, or the lab's folder without it.
		/// </summary>
		private static readonly string ImageFolder = System.Configuration.ConfigurationManager.AppSettings["ImageFolder"] ?? @"C:\galroren\DataCollection\AutoAdjusted\";


		protected UserEntryInstructionSet InstructionSet
		{
			get
			{
				return m_instructionSet;
			}
			// Assigning a set restarts at the first instruction and shows its text at once.
			// Assigning null shows the placeholder text instead.
			set
			{
				m_instructionSet = value;
				m_currentIndex = 0;
				UpdateInstruction();
			}
		}
		/// <summary>
		/// Does no null or range check, so it relies on a loaded set and an index below the count.
		/// </summary>
		public UserEntryInstruction CurrentInstruction
		{
			get
			{
				return (UserEntryInstruction) m_instructionSet.Instructions[m_currentIndex];
			}
		}
		public string CurrentImageName
		{
			get
			{
				return (string)m_instructionSet.ImageNames[m_currentIndex];
			}
		}
		/// <summary>
		/// Falls back to the placeholder text when there is no set or the entry at the current
		/// index is null.
		/// </summary>
		private void UpdateInstruction()
		{
			if (m_instructionSet == null)
			{
				instructionTextBox.Text="Instructions will apear here.";
				return;
			}

			UserEntryInstruction instruction = (UserEntryInstruction) m_instructionSet.Instructions[m_currentIndex];
			
			if (instruction == null)
			{
				instructionTextBox.Text="Instructions will apear here.";
				return;
			}

			instructionTextBox.Text = instruction.InstructionText;
		}


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The first background is always Scenario01.bmp, whether or not an image list was given.
		/// The picture is sized to the bitmap so the auto-scrolling panel2 can scroll large images.
		/// m_outputPath here is the base folder; the Load handler later extends it with the user's
		/// subfolder.
		/// </summary>
		public UserEntryForm(UserEntryInstructionSet instructions,string outputPath)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			this.timedInkPicture.BackgroundImage = new Bitmap(ImageFolder + "Scenario01.bmp");
			this.timedInkPicture.Size = timedInkPicture.BackgroundImage.Size;
			timedInkPicture.NewInAirPackets+= new InkCollectorNewInAirPacketsEventHandler(timedInkPicture_NewInAirPackets);
			this.InstructionSet = instructions;
			m_outputPath = outputPath;
			
			
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private bool SaveDrawing()
		{
			// m_outputPath already ends in the user's folder, so the name appears twice. For
			// example, base "out/" with user "ann" gives
			// "out/ann/ann-<setId>-<instructionId>.ink.gif".
			string fileName = m_outputPath + m_userName + "-" + this.InstructionSet.Id + "-" +this.CurrentInstruction.Id +  ".ink.gif";
			FileStream fs = null;
			try
			{

				fs = new FileStream(fileName,FileMode.Create);
				// WriteInk returning false is taken to mean there are no strokes. The method
				// returns false so the caller stays on this instruction, and the finally block
				// still closes the stream.
				if (this.timedInkPicture.WriteInk(fs,PersistenceFormat.Gif) == false)
				{
					MessageBox.Show("You haven't drawn anything yet.  Please draw something before moving on","Nothing to save...",MessageBoxButtons.OK,MessageBoxIcon.Warning);
					return false;
				}
			}
			catch (IOException e)
			{
				MessageBox.Show("There was a problem saving the data. The file: " + fileName + " could not be created.\n\nThe problem was: "+ e.Message + "\n\n" + e.StackTrace,"Trouble saving file",
					MessageBoxButtons.OK,MessageBoxIcon.Warning);
				// The ink stays and the participant stays on the same instruction.
				return false;
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}
			// Ink is cleared only after a successful write, so the next instruction starts on an
			// empty canvas.
			this.timedInkPicture.ResetInk();
			this.timedInkPicture.Invalidate();
			return true;
		}

		#region Windows Form Designer generated code
		private System.Windows.Forms.GroupBox groupBox;
		private System.Windows.Forms.RichTextBox instructionTextBox;
		private System.Windows.Forms.GroupBox drawingGroupBox;
		private System.Windows.Forms.GroupBox Conrols;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button doneButton;
		private System.Windows.Forms.Button undo_button;
		private System.Windows.Forms.Panel panel2;
		private TimedInkPicture timedInkPicture;
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UserEntryForm));
			this.timedInkPicture = new  TimedInkPicture();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.instructionTextBox = new System.Windows.Forms.RichTextBox();
			this.drawingGroupBox = new System.Windows.Forms.GroupBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.Conrols = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.undo_button = new System.Windows.Forms.Button();
			this.doneButton = new System.Windows.Forms.Button();
			this.groupBox.SuspendLayout();
			this.drawingGroupBox.SuspendLayout();
			this.panel2.SuspendLayout();
			this.Conrols.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// timedInkPicture
			// 
			this.timedInkPicture.AllowErase = false;
			this.timedInkPicture.Location = new System.Drawing.Point(0, 0);
			this.timedInkPicture.MarginX = -2147483648;
			this.timedInkPicture.MarginY = -2147483648;
			this.timedInkPicture.Name = "timedInkPicture";
			this.timedInkPicture.TabIndex = 0;
			this.timedInkPicture.Stroke += new InkCollectorStrokeEventHandler(this.timedInkPicture_Stroke);
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.instructionTextBox);
			this.groupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox.Location = new System.Drawing.Point(3, 16);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(514, 64);
			this.groupBox.TabIndex = 1;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Instructions";
			this.groupBox.Enter += new System.EventHandler(this.groupBox_Enter);
			// 
			// instructionTextBox
			// 
			this.instructionTextBox.BackColor = System.Drawing.Color.Khaki;
			this.instructionTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.instructionTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.instructionTextBox.Location = new System.Drawing.Point(3, 16);
			this.instructionTextBox.Name = "instructionTextBox";
			this.instructionTextBox.ReadOnly = true;
			this.instructionTextBox.Size = new System.Drawing.Size(508, 45);
			this.instructionTextBox.TabIndex = 0;
			this.instructionTextBox.Text = "Instructions Apear Here";
			this.instructionTextBox.TextChanged += new System.EventHandler(this.instructionTextBox_TextChanged);
			// 
			// drawingGroupBox
			// 
			this.drawingGroupBox.Controls.Add(this.panel2);
			this.drawingGroupBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.drawingGroupBox.Location = new System.Drawing.Point(0, 104);
			this.drawingGroupBox.Name = "drawingGroupBox";
			this.drawingGroupBox.Size = new System.Drawing.Size(520, 262);
			this.drawingGroupBox.TabIndex = 2;
			this.drawingGroupBox.TabStop = false;
			this.drawingGroupBox.Text = "Draw Here:";
			// 
			// panel2
			// 
			this.panel2.AutoScroll = true;
			this.panel2.Controls.Add(this.timedInkPicture);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(3, 16);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(514, 243);
			this.panel2.TabIndex = 1;
			this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.panel2_Paint);
			// 
			// Conrols
			// 
			this.Conrols.Controls.Add(this.groupBox);
			this.Conrols.Controls.Add(this.panel1);
			this.Conrols.Dock = System.Windows.Forms.DockStyle.Top;
			this.Conrols.Location = new System.Drawing.Point(0, 0);
			this.Conrols.Name = "Conrols";
			this.Conrols.Size = new System.Drawing.Size(520, 104);
			this.Conrols.TabIndex = 2;
			this.Conrols.TabStop = false;
			this.Conrols.Enter += new System.EventHandler(this.Conrols_Enter);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.undo_button);
			this.panel1.Controls.Add(this.doneButton);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.DockPadding.All = 2;
			this.panel1.Location = new System.Drawing.Point(3, 69);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(514, 32);
			this.panel1.TabIndex = 2;
			// 
			// undo_button
			// 
			this.undo_button.Dock = System.Windows.Forms.DockStyle.Right;
			this.undo_button.Location = new System.Drawing.Point(376, 2);
			this.undo_button.Name = "undo_button";
			this.undo_button.Size = new System.Drawing.Size(136, 28);
			this.undo_button.TabIndex = 2;
			this.undo_button.Text = "Undo";
			this.undo_button.Click += new System.EventHandler(this.undo_button_Click);
			// 
			// doneButton
			// 
			this.doneButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.doneButton.Location = new System.Drawing.Point(2, 2);
			this.doneButton.Name = "doneButton";
			this.doneButton.Size = new System.Drawing.Size(128, 28);
			this.doneButton.TabIndex = 1;
			this.doneButton.Text = "Done";
			this.doneButton.Click += new System.EventHandler(this.doneButton_Click);
			// 
			// UserEntryForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(520, 366);
			this.Controls.Add(this.drawingGroupBox);
			this.Controls.Add(this.Conrols);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "UserEntryForm";
			this.Text = "Data Entry Form";
			this.Load += new System.EventHandler(this.UserEntryForm_Load);
			this.groupBox.ResumeLayout(false);
			this.drawingGroupBox.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.Conrols.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			// The image-list path is only read when three arguments are given.
			string inputFilePath = null, outputFolder = null, imageListPath = " ";
	
			// One argument writes to the current folder. Two arguments give input and output.
			// Three add the image list.
			if (args.Length == 2)
			{
				inputFilePath = args[0];
				outputFolder = args[1];
			}
			else if (args.Length == 1)
			{
				inputFilePath = args[0];
				outputFolder = "." + Path.DirectorySeparatorChar;
			} 

			else if (args.Length == 3){


				inputFilePath = args[0];
				outputFolder =  args[1];
				imageListPath = args[2];
			}
			else
			{
				MessageBox.Show("You must pass the input file and save location on the command line","Invocation Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return;
			}
			// load entries
			UserEntryInstructionSet set;
			FileStream fs = null;
			try
			{
				fs = new FileStream(inputFilePath,FileMode.Open);
				if (args.Length == 3)
				{

					FileStream imageListStream = new FileStream(imageListPath,FileMode.Open);
					set = new UserEntryInstructionSet(new StreamReader(fs),new StreamReader(imageListStream));
				}
				else
				{
					set = new UserEntryInstructionSet(new StreamReader(fs));
				}
			}
			catch (ApplicationException e)
			{
				string message = e.Message;
				if (e.InnerException != null)
				{
					message = message + "\n\n" + e.InnerException.Message;
				}
				MessageBox.Show(message,"Error loading instructions",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			catch (IOException e)
			{
				// An input file that is missing or cannot be read.
				MessageBox.Show(e.Message,"Error loading instructions",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}			// check paths
			// The trailing separator lets later code append names directly. For example, "data"
			// becomes "data/" here.
			if (!outputFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				outputFolder += Path.DirectorySeparatorChar;
			}
			// This runs after the instructions are loaded, so a bad folder is only reported once
			// the input has parsed.
			if (!Directory.Exists(outputFolder))
			{
				MessageBox.Show("Specified output directory does not exist: " + outputFolder,"Invocation Error",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			Application.Run(new UserEntryForm(set,outputFolder));		}

		/// <summary>
		/// The form advances only after a successful save. For example, with 3 instructions, the
		/// third save moves the index to 3, which equals Count, so the thank-you message shows and
		/// the form closes.
		/// </summary>
		private void doneButton_Click(object sender, System.EventArgs e)
		{
			if (SaveDrawing())
			{
				m_currentIndex++;

				if (m_currentIndex == m_instructionSet.Instructions.Count)
				{
					MessageBox.Show(this,"Thank you for your time.", "Thank you",MessageBoxButtons.OK);
					Close();
					return;
				}
				// The list names the image of each instruction, so it is read at the new index.
				if (m_currentIndex < m_instructionSet.ImageNames.Count)
				{
					this.timedInkPicture.BackgroundImage = new Bitmap(ImageFolder + CurrentImageName);
					this.timedInkPicture.Size = timedInkPicture.BackgroundImage.Size;				
				}
				UpdateInstruction();
			}
		}
		/// <summary>
		/// Loops until a user name is set and a fresh folder for it is created. Spaces become
		/// underscores, so "Ann Lee" gives "Ann_Lee". Cancelling closes the form and exits the
		/// application.
		/// </summary>
		private void GetUserNameAndCreateDir()
		{
			GetNameDialog nameDialog = new GetNameDialog();
			while (m_userName == null)
			{

				if (nameDialog.ShowDialog() == DialogResult.OK)
				{
					m_userName = nameDialog.NameText.Replace(' ','_');
				}
				else
				{
					nameDialog.Close();
					nameDialog.Dispose();
					Close();
					Application.Exit();
					return;
				}
				// The path is built from m_outputPath, which changes only on success, so a retry
				// after a failure starts again from the base folder.
				string path = m_outputPath + m_userName + Path.DirectorySeparatorChar;
				if (Directory.Exists(path))
				{
					// An existing folder means the name was already used, so clearing the name
					// repeats the prompt.
					m_userName = null;
					MessageBox.Show("That username has already been used.  Please try a different one","Directory exists",MessageBoxButtons.OK,MessageBoxIcon.Warning);	
				}
				else
				{
					try
					{
						Directory.CreateDirectory(path);
						m_outputPath = path;
					}
					catch (Exception e)
					{
						MessageBox.Show("Trouble creating the directory to store the data in.\n\n\n" + path + "\n\n\n" +  e.Message, "Cannot create directory",MessageBoxButtons.OK,MessageBoxIcon.Error);	
						// Clearing the name after a failed create also repeats the prompt instead
						// of leaving the loop.
						m_userName = null;
					}
				}

			}

			nameDialog.Dispose();
		}

		/// <summary>
		/// The name prompt runs at load time, so the output path includes the user folder before
		/// any Done click saves.
		/// </summary>
		private void UserEntryForm_Load(object sender, System.EventArgs e)
		{
			GetUserNameAndCreateDir();
		}

		private void timedInkPicture_Stroke(object sender, InkCollectorStrokeEventArgs e)
		{

		}


		private void button1_Click(object sender, System.EventArgs e)
		{
		}

		private void timedInkPicture_NewInAirPackets(object sender, InkCollectorNewInAirPacketsEventArgs e)
		{
		}

		private void Conrols_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void groupBox_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void instructionTextBox_TextChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Deletes the last stroke in the collection, which is the one added most recently. With no
		/// strokes it only repaints. Refresh is needed so the deleted stroke disappears from the
		/// screen.
		/// </summary>
		private void undo_button_Click(object sender, System.EventArgs e)
		{
			if (timedInkPicture.Ink.Strokes.Count > 0)
			{
				timedInkPicture.Ink.DeleteStroke(timedInkPicture.Ink.Strokes[timedInkPicture.Ink.Strokes.Count - 1]);
			}
			this.timedInkPicture.Refresh();
		}

		private void panel2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		}
	}
}
