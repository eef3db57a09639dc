using System;
using System.IO;
using Microsoft.Ink;

namespace GALROREN.Ink
{
	internal class InkToInkConverter
	{
		private string m_inputFileName;
		private string m_outputFileName;
		private Stream m_inputStream;
		private Stream m_outputStream;
	
		[STAThread]
		static void Main(string[] args)
		{
			if (args.Length == 0) 
			{
				Console.WriteLine("Usage: InkConverter input1.ink.gif [input2.ink.gif ... ]");
				return;
			}

			string targetFolderName = "convertedInk";
			Directory.CreateDirectory(targetFolderName);

			foreach (string arg in args)
			{
				if (arg.EndsWith(".ink.gif")||arg.EndsWith(".ink")||arg.EndsWith(".gif"))
				{
					// Every file goes to the folder created above, so "a\\b.ink" becomes
					// "convertedInk\\b.ink".
					string fileName = Path.Combine(targetFolderName, Path.GetFileName(arg));
					Console.WriteLine(fileName);
					new InkToInkConverter(arg,fileName).ConvertInk();
				}
				else
				{
					Console.Error.WriteLine("Unknown extension, must be .ink or .ink.gif");
				}
			}
		}

		public InkToInkConverter(string inName, string outName)
		{
			m_inputFileName = inName;
			m_outputFileName = outName;

			try 
			{
				m_inputStream = new FileStream(inName, FileMode.Open);
				// CreateNew throws IOException if the output already exists. That is reported
				// below and the file is skipped, so a rerun goes on with the rest of the batch.
				m_outputStream = new FileStream(outName, FileMode.CreateNew);
			} 
			catch (FileNotFoundException e) 
			{
				Console.WriteLine("Couldn't find the file: " + e.FileName);
			}
			catch (IOException e) 
			{
				Console.WriteLine("Couldn't create the file: " + outName + " (" + e.Message + ")");
			}
		}

		public void ConvertInk()
		{
			// Either stream stays null only when the constructor could not open it.
			if ((m_inputStream != null)&&(m_outputStream != null) ) 
			{
				byte[] inputBytes = new byte[m_inputStream.Length];
				// A single Read is assumed to fill the buffer; lengths over int range cannot be
				// read this way.
				m_inputStream.Read(inputBytes, 0, (int)m_inputStream.Length);
				Microsoft.Ink.Ink ink = new Microsoft.Ink.Ink();
				ink.Load(inputBytes);
				foreach (Stroke theStroke in ink.Strokes) 
				{
					ConvertStroke(theStroke);
				}

				m_inputStream.Close();
				// save back into GIFed Ink format
				byte[] convertedInk = ink.Save(PersistenceFormat.Gif);
				m_outputStream.Write(convertedInk,0,convertedInk.Length);
				m_outputStream.Close();
			}
		}
    
		/// <summary>
		/// Moves the start time from the old key to the new one, adds a fixed rate of 120 as a
		/// float, then drops the old timestamps key. A stroke missing the old start-time key while
		/// having the old timestamps key throws on the indexer.
		/// </summary>
		private void ConvertStroke(Stroke theStroke)
		{
			if (theStroke.ExtendedProperties.DoesPropertyExist(TimedInkPicture.oldTimeStampsGuid)) 
			{
				// the timestamps guid used to be used to hold the timestamp data,
				// so this stroke is in the old format
				long startTime = (long)(theStroke.ExtendedProperties[TimedInkPicture.oldStartTimeGuid].Data);
				theStroke.ExtendedProperties.Remove(TimedInkPicture.oldStartTimeGuid);
				theStroke.ExtendedProperties.Add(TimedInkPicture.startTimeGuid,startTime);
				theStroke.ExtendedProperties.Add(TimedInkPicture.sampleRateGuid,TimedInkPicture.SAMPLE_RATE);
				theStroke.ExtendedProperties.Remove(TimedInkPicture.oldTimeStampsGuid);
			}
			else 
			{
				Console.WriteLine("Stroke is not in the old format");
			}
		}
	}
}
