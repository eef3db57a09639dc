/*
 * Runs a drawing session from the command line. Main reads an instruction set from the input file,
 * makes sure the output directory ends with a separator and exists, then runs the form. When the
 * form loads, it asks for a name, creates a subdirectory for that user and points m_outputPath at
 * it. Each instruction is shown above the ink canvas. "Draw another" saves the sketch as a GIF and
 * bumps the sketch counter. "Done" saves it and moves to the next instruction, and closes the form
 * after the last one. Each saved file name is passed to the preview strip.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GALROREN.Ink.FloorplanStudy
{
	public class FloorplanForm : System.Windows.Forms.Form
	{
		// This program takes command line arguments.  
		// arg1 is the name and path of the sentence data file
		// arg2 is the path or absolute directory to save data and images in.  defaults to the current directory
		private UserEntryInstructionSet m_instructionSet;
		/// <summary>
		/// Index into Instructions of the prompt on screen. It is reset to 0 by the InstructionSet
		/// setter and advanced only by doneButton_Click after a successful save.
		/// </summary>
		private int m_currentIndex = 0;
		/// <summary>
		/// Numbers the sketches within one instruction, starting at 1. It increments only after a
		/// successful "Draw another" save and returns to 1 when the instruction changes.
		/// </summary>
		private int m_subTaskCounter = 1;
		/// <summary>
		/// Stays null until the name dialog yields an unused name. Spaces become underscores, and
		/// the result prefixes every saved file name.
		/// </summary>
		private string m_userName;
		/// <summary>
		/// Always ends with a directory separator: Main appends one, and the user subdirectory path
		/// built later also ends with one. That lets SaveDrawing build paths by plain
		/// concatenation.
		/// </summary>
		private string m_outputPath;

		private SketchAndPromptControl sketchAndPromptControl;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button doneButton;
		private System.Windows.Forms.Button nextButton;
		private StrokePreviewStrip strokePreviewStrip;
		private System.Windows.Forms.GroupBox thumbsGroupBox;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// InitializeComponent must come first, because the InstructionSet setter calls
		/// UpdateInstruction, which writes to sketchAndPromptControl.
		/// </summary>
		public FloorplanForm(UserEntryInstructionSet instructions, string outputPath)

		{
			InitializeComponent();
			this.InstructionSet = instructions;
			m_outputPath = outputPath;
		}

		protected UserEntryInstructionSet InstructionSet
		{
			get
			{
				return(m_instructionSet);
			}
			set
			{
				m_instructionSet = value;
				// Only the index is reset here; m_subTaskCounter keeps its value.
				m_currentIndex = 0;
				UpdateInstruction();
			}
		}

		/// <summary>
		/// Valid only while m_currentIndex is below Instructions.Count. doneButton_Click closes the
		/// form when the index reaches Count.
		/// </summary>
		public UserEntryInstruction CurrentInstruction
		{
			get
			{
				return( (UserEntryInstruction)m_instructionSet.Instructions[m_currentIndex] );
			}
		}

		/// <summary>
		/// Shows the placeholder text both when no set is loaded and when the entry at the index is
		/// null.
		/// </summary>
		private void UpdateInstruction()
		{
			if( m_instructionSet != null )
			{
			UserEntryInstruction instruction = (UserEntryInstruction)m_instructionSet.Instructions[m_currentIndex];
			if (instruction != null)
				sketchAndPromptControl.InstructionText = instruction.InstructionText;
			else
				sketchAndPromptControl.InstructionText = "Instructions will apear here.";
			}
			else
			{
			sketchAndPromptControl.InstructionText = "Instructions will apear here.";
			}
		}

		/// <summary>
		/// Returns true only when ink was written. Only then does it add the thumbnail and clear
		/// the canvas, so on failure the user's drawing stays on screen.
		/// </summary>
		private bool SaveDrawing()
		{
			// A hyphen separates instruction id and counter, so that instruction 1 sketch 11 and
			// instruction 11 sketch 1 get different names. For example, output "C:\d\Ann\", user
			// "Ann", set "S1", instruction "3", counter 2 gives "C:\d\Ann\Ann-S1-3-2.ink.gif".
			string fileName = m_outputPath + this.m_userName + "-" +InstructionSet.Id + "-" + CurrentInstruction.Id + "-" + m_subTaskCounter + ".ink.gif";
			// Declared outside the try so the finally block can close it on every path, including
			// the early returns.
			System.IO.FileStream resultFile = null;
			try 
			{
				resultFile = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
				if (!sketchAndPromptControl.SaveDrawing(resultFile,Microsoft.Ink.PersistenceFormat.Gif))
				{
					MessageBox.Show("You haven't drawn anything yet.  Please draw something before moving on", "Nothing to save...", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return( false ) ;
				}
			}
			catch (System.IO.IOException ioe)
			{
				MessageBox.Show("There was a problem saving the data. The file: " + fileName + " could not be created.\n\nThe problem was: " + ioe.Message + "\n\n" + ioe.StackTrace, "Trouble saving file", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return( false );
			}
			finally
			{
				// The stream is closed here, before the file name reaches the preview strip, so
				// the strip gets a finished file.
				if (resultFile != null)
					resultFile.Close();
			}
			updateListView(fileName);
			sketchAndPromptControl.ResetDrawing();
			return( true );
		}

		private void updateListView(string fileName)
		{
			this.strokePreviewStrip.addImage(fileName);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FloorplanForm));
			this.sketchAndPromptControl = new SketchAndPromptControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.doneButton = new System.Windows.Forms.Button();
			this.nextButton = new System.Windows.Forms.Button();
			this.strokePreviewStrip = new StrokePreviewStrip();
			this.thumbsGroupBox = new System.Windows.Forms.GroupBox();
			this.panel1.SuspendLayout();
			this.thumbsGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// sketchAndPromptControl
			// 
			this.sketchAndPromptControl.AllowErase = true;
			this.sketchAndPromptControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.sketchAndPromptControl.Location = new System.Drawing.Point(0, 115);
			this.sketchAndPromptControl.Name = "sketchAndPromptControl";
			this.sketchAndPromptControl.Size = new System.Drawing.Size(600, 163);
			this.sketchAndPromptControl.TabIndex = 0;
			this.sketchAndPromptControl.InstructionText = "Instructions Apear Here";
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.doneButton,
																				 this.nextButton});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.DockPadding.All = 5;
			this.panel1.Location = new System.Drawing.Point(0, 278);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(600, 32);
			this.panel1.TabIndex = 1;
			// 
			// doneButton
			// 
			this.doneButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.doneButton.Location = new System.Drawing.Point(316, 5);
			this.doneButton.Name = "doneButton";
			this.doneButton.Size = new System.Drawing.Size(144, 22);
			this.doneButton.TabIndex = 1;
			this.doneButton.Text = "I\'m done drawing";
			this.doneButton.Click += new System.EventHandler(this.doneButton_Click);
			// 
			// nextButton
			// 
			this.nextButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
			this.nextButton.Location = new System.Drawing.Point(140, 5);
			this.nextButton.Name = "nextButton";
			this.nextButton.Size = new System.Drawing.Size(144, 22);
			this.nextButton.TabIndex = 0;
			this.nextButton.Text = "Draw another floorplan";
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// strokePreviewStrip
			// 
			this.strokePreviewStrip.Dock = System.Windows.Forms.DockStyle.Fill;
			this.strokePreviewStrip.DockPadding.All = 5;
			this.strokePreviewStrip.Location = new System.Drawing.Point(3, 16);
			this.strokePreviewStrip.Name = "strokePreviewStrip";
			this.strokePreviewStrip.Size = new System.Drawing.Size(594, 96);
			this.strokePreviewStrip.TabIndex = 2;
			// 
			// thumbsGroupBox
			// 
			this.thumbsGroupBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.strokePreviewStrip});
			this.thumbsGroupBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.thumbsGroupBox.Name = "thumbsGroupBox";
			this.thumbsGroupBox.Size = new System.Drawing.Size(600, 115);
			this.thumbsGroupBox.TabIndex = 3;
			this.thumbsGroupBox.TabStop = false;
			this.thumbsGroupBox.Text = "Previous Floorplans (click to enlarge)";
			// 
			// FloorplanForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(600, 310);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.sketchAndPromptControl,
																		  this.thumbsGroupBox,
																		  this.panel1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FloorplanForm";
			this.Text = "Data Entry Form";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.FloorplanForm_Load);
			this.panel1.ResumeLayout(false);
			this.thumbsGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Windows Forms and its COM-based controls need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{

			string inputFilePath;
			string outputFilePath;
			// With one argument the output goes to "./"; with two, the second argument is the
			// output path. Any other count shows an error and exits.
			if (args.Length == 1) 
			{
				inputFilePath = args[0];
				outputFilePath = "." + System.IO.Path.DirectorySeparatorChar;
			}
			else if (args.Length == 2)
			{
				inputFilePath = args[0];
				outputFilePath = args[1];
			}
			else
			{
				MessageBox.Show("You must pass the input file and save location on the command line", "Invocation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			UserEntryInstructionSet instructions;
			System.IO.FileStream fileStream = null;
			// A file that cannot be opened and an ApplicationException from parsing are reported
			// here. The finally block closes the stream in every case.
			try 
			{
				fileStream = new System.IO.FileStream(inputFilePath, System.IO.FileMode.Open);
				instructions = new UserEntryInstructionSet(new System.IO.StreamReader(fileStream));
			}
			catch (ApplicationException ae)
			{
				string message = ae.Message;
				if (ae.InnerException != null)
				{
					message += "\n\n" + ae.InnerException.Message;
				}
				MessageBox.Show(message, "Error loading instructions", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			catch (System.IO.IOException ioe)
			{
				MessageBox.Show(ioe.Message, "Error loading instructions", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			finally
			{
				if (fileStream != null)
					fileStream.Close();
			}

			// Appends a separator if it is missing, for example "C:\d" becomes "C:\d\", before the
			// existence check and before any path concatenation.
			if (!outputFilePath.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
				outputFilePath = outputFilePath + System.IO.Path.DirectorySeparatorChar;
			// The base directory is only checked here, never created; only the per-user
			// subdirectory is created.
			if (!System.IO.Directory.Exists(outputFilePath))
			{
				MessageBox.Show("Specified output directory does not exist: " + outputFilePath, "Invocation Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Blocks until the form closes.
			Application.Run(new FloorplanForm(instructions, outputFilePath));
		}

		/// <summary>
		/// Loops until a name whose directory does not yet exist has been created. A name clash or
		/// a creation failure sets m_userName back to null, which repeats the loop. Cancel ends the
		/// application.
		/// </summary>
		private void GetUserNameAndCreateDir()
		{
			GetNameDialog nameDialog = new GetNameDialog();
			while (m_userName == null)
			{
				if (nameDialog.ShowDialog() == DialogResult.OK)
				{
					// For example, "Ann Lee" becomes "Ann_Lee".
					m_userName = nameDialog.NameText.Replace(' ', '_');
				}
				else
				{
					nameDialog.Dispose();
					// Deferred until the window has finished showing, which Mono needs to quit
					// cleanly.
					BeginInvoke(new MethodInvoker(Application.Exit));
					return;
				}
				// For example, "C:\d\" + "Ann" + separator gives "C:\d\Ann\".
				String newDirPath = m_outputPath + m_userName + System.IO.Path.DirectorySeparatorChar;
				if (System.IO.Directory.Exists(newDirPath))
				{
					m_userName = null;
					MessageBox.Show("That username has already been used.  Please try a different one",
						"Directory exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else
				{
					try 
					{
						System.IO.Directory.CreateDirectory(newDirPath);
						// Replaced only after creation succeeds, so every later SaveDrawing writes
						// into the user's directory.
						m_outputPath = newDirPath;
					}
					catch (Exception e)
					{
						MessageBox.Show("Trouble creating the directory to store the data in.\n\n\n" 
							+ newDirPath
							+ "\n\n\n" + e.Message, 
							"Cannot create directory", 
							MessageBoxButtons.OK, MessageBoxIcon.Error);
						m_userName = null;
					}
				}
			}
			nameDialog.Dispose();
		}

		private void FloorplanForm_Load(object sender, System.EventArgs e)
		{
			GetUserNameAndCreateDir();
		}

		/// <summary>
		/// A failed or empty save leaves the number unchanged, so the next attempt reuses it.
		/// </summary>
		private void nextButton_Click(object sender, System.EventArgs e)
		{
			if (SaveDrawing())
				m_subTaskCounter++;
		}

		/// <summary>
		/// For example, with 3 instructions, saving at index 2 makes the index 3, which equals
		/// Count, so the thank-you message shows and the form closes.
		/// </summary>
		private void doneButton_Click(object sender, System.EventArgs e)
		{
			if (SaveDrawing())
			{
				m_currentIndex++;
				if (m_currentIndex == m_instructionSet.Instructions.Count)
				{
					MessageBox.Show(this, "Thank you for your time.", "Thank you", MessageBoxButtons.OK);
					this.Close();
				}
				else
				{
					// Sketch numbering restarts for the new instruction.
					m_subTaskCounter = 1;
					UpdateInstruction();
				}
			}
		}
	}
}
