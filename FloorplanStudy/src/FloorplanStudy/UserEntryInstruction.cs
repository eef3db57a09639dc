/*
 * Holds one instruction's text and its id, both set once by the constructor and only read
 * afterwards.
 */
using System.Windows.Forms;
using Microsoft.Ink;

namespace GALROREN.Ink.FloorplanStudy
{
	public class UserEntryInstruction
	{
		string			m_id;	
		string			m_instructionText;	
	
		public UserEntryInstruction(string instructionText, string id)
		{
			m_instructionText   = instructionText;
			m_id				= id;
		}
	

		public	string InstructionText
		{
			get {return m_instructionText;}
		}

		public	string Id
		{
			get {return m_id;}
		}



	}
}
