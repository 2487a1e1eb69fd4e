namespace Meltavex.Applications.PacsViewer
{
	partial class MultiFilterControlBase
	{
		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// MultiFilterControlBase
			// 
			this.Name = "MultiFilterControlBase";
			this.ResumeLayout(false);
		}

		#endregion
	}
}
