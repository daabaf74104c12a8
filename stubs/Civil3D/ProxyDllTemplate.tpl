// Stands in for Civil 3D's proxy template: each method prints the subassembly it stands for and its own name.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
	public class %SubassemblyClassName_Proxy%
	{
		public %SubassemblyClassName_Proxy%()
		{
		}
		
		private static void Write(string method)
		{
			System.Console.WriteLine("%SubassemblyClassName_Proxy% %XamlFileName_Proxy%.xaml %Version_Proxy%: " + method);
		}
		
		public void Draw()
		{
			Write("Draw");
		}
		
		public void GetLogicalNames()
		{
			Write("GetLogicalNames");
		}
		
		public void GetInputParameters()
		{
			Write("GetInputParameters");
		}
		
		public void GetOutputParameters()
		{
			Write("GetOutputParameters");
		}
	}
}
