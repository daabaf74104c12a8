// Stands in for Civil 3D: loads the subassembly by class name and calls the methods named on the command line, in order.
namespace Civil3D
{
	internal class Program
	{
		private static void Main(string[] args)
		{
			var type = System.Type.GetType("Subassembly.Doble_Carril, Doble_Carril", true);
			object subassembly = System.Activator.CreateInstance(type);
			foreach (string name in args)
			{
				type.GetMethod(name).Invoke(subassembly, null);
			}
		}
	}
}
