/*
 * Builds a named set of user instructions, either empty or parsed from text, plus an optional list
 * of image names. The text form puts the set name and the id on the first two lines, then pairs of
 * an id and its text. Every instruction goes through AddInstruction, which rejects a repeated id
 * with an ApplicationException. Read errors are rethrown as an ApplicationException that wraps the
 * IOException.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO;

namespace GALROREN.Ink.FloorplanStudy
{
	/// <summary>
	/// Define the instructions to the user, includes allowable inputs, and mapping to logged output ids
	/// </summary>
	public class UserEntryInstructionSet
	{
		string		m_setName;
		string		m_id;
		ArrayList	m_instructions = new ArrayList();
		ArrayList	m_imageNames = new ArrayList();

		public UserEntryInstructionSet(string setName, string id)
		{
			m_setName = setName;
			m_id = id;
		}

		public UserEntryInstructionSet(TextReader theReader)
		{
			try
			{
				m_setName = theReader.ReadLine().Trim();
				m_id = theReader.ReadLine().Trim();
				// The name and id are trimmed first, so whitespace-only lines also count as blank.
				if (m_id == "" || m_setName == "")
					throw new ApplicationException("Error in input file.  First two lines must contain name and ID, one is currently blank");
	
				string st = theReader.ReadToEnd();

				// Each match is an id token, then whitespace, then either quoted text, which may
				// span lines, or the rest of the line. For example, step1 "Draw the" followed by a
				// line break and "kitchen" gives the id step1.
				Regex regex = new Regex(
				@"\s*(?<id>\S+)\s+((""(?<text>[^""]*)""|(?<text>.*)))",
				RegexOptions.IgnoreCase | RegexOptions.Compiled);

				Match m = regex.Match(st);
      
				while (m.Success)
				{
					string instructionText = m.Groups["text"].Value;
					// Line breaks in quoted text, with the whitespace around them, become one
					// space, so the example becomes "Draw the kitchen".
					instructionText		   = Regex.Replace(instructionText, @"\s*\r\n\s*", " ");
					this.AddInstruction(new UserEntryInstruction(instructionText, m.Groups["id"].Value));
					m = m.NextMatch();
				}
			}
			catch (IOException e)
			{
				// Parse and duplicate-id errors are already ApplicationExceptions and pass through
				// without this wrapping.
				throw new ApplicationException("Error reading the input file.", e);
			}
		}

		/// <summary>
		/// Reads the instructions as the one-reader constructor does, then one image name per
		/// non-blank line of the image list.
		/// </summary>
		public UserEntryInstructionSet(TextReader theReader, TextReader imageListReader) : this(theReader)
		{
			string line;
			while ((line = imageListReader.ReadLine()) != null)
			{
				// Lines are trimmed, and blank lines are skipped; repeated names are kept.
				if (line.Trim() != "")
					m_imageNames.Add(line.Trim());
			}
		}

		public	string		SetName
		{
			get {return m_setName;}
		}

		public	string		Id
		{
			get {return m_id;}
		}

		public	ArrayList	Instructions
		{
			// The list itself is returned, so items added through it skip the duplicate-id check.
			get {return m_instructions;}
		}

		public	ArrayList	ImageNames
		{
			get {return m_imageNames;}
		}

		public	void		AddInstruction(UserEntryInstruction instruction)
		{
			// This is a linear, case-sensitive comparison of each existing id.
			foreach (UserEntryInstruction ins in this.m_instructions)
			{
				if (ins.Id == instruction.Id)
				{
					throw new ApplicationException("Error in input file.  Two instructions have the same id: " + ins.Id);
				}
			}
			m_instructions.Add(instruction);
		}
	}
}
