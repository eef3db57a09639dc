namespace GALROREN.Ink
{
	public partial class StrokeAnalyzerApp
	{
		private GALROREN.Ink.TimedInkPicture timedInkPicture;
		private StrokeAnalyzerForm m_strokeAnalyzer;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	}
}
