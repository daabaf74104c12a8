/*
 * Tests run the Civil3D host as a separate mono process inside a new temporary folder that holds
 * copies of the host, the subassembly and the template, then check its output streams, exit code
 * and the files it leaves behind. Each test builds its own folder, so a proxy built by one test
 * cannot be reused by another.
 */
namespace Subassembly.Tests
{
	public class Doble_CarrilTests
	{
		/// <summary>
		/// Expected start of every standard output line; the host writes one such line per invoked
		/// method name.
		/// </summary>
		private const string Prefix = "Doble_Carril f7f8ec4768c040d592941715b09a86a9.xaml 13.5.131.0: ";
		
		// A fresh folder holding the host, the subassembly and the template, as Civil 3D lays them out.
		private static string NewFolder()
		{
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(folder);
			foreach (string file in new[] { "Civil3D.exe", "Doble_Carril.dll", "ProxyDllTemplate.tpl" })
			{
				System.IO.File.Copy(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, file), System.IO.Path.Combine(folder, file));
			}
			return folder;
		}
		
		private static System.Diagnostics.Process Run(string folder, string arguments)
		{
			// The arguments become method names, which the host invokes in the order given.
			var start = new System.Diagnostics.ProcessStartInfo("mono", "Civil3D.exe " + arguments);
			start.WorkingDirectory = folder;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.RedirectStandardError = true;
			var process = System.Diagnostics.Process.Start(start);
			// Waiting for exit before returning means the output and the proxy file are final when
			// callers inspect them.
			process.WaitForExit();
			return process;
		}
		
		[Xunit.Fact]
		public void EachCallForwardsToTheCompiledProxy()
		{
			string folder = NewFolder();
			var process = Run(folder, "Draw GetLogicalNames GetInputParameters GetOutputParameters");
			// Four names give four lines in the same order, each ending in "\n".
			Xunit.Assert.Equal(Prefix + "Draw\n" + Prefix + "GetLogicalNames\n" + Prefix + "GetInputParameters\n" + Prefix + "GetOutputParameters\n", process.StandardOutput.ReadToEnd());
			Xunit.Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folder, "f7f8ec4768c040d592941715b09a86a9_Proxy.dll")));
		}
		
		[Xunit.Fact]
		public void ProxyIsReusedUntilTheTemplateIsNewer()
		{
			string folder = NewFolder();
			string dllFile = System.IO.Path.Combine(folder, "f7f8ec4768c040d592941715b09a86a9_Proxy.dll");
			Run(folder, "Draw");
			var built = System.IO.File.GetLastWriteTime(dllFile);
			// The template is older than the proxy here, so the second run must keep the proxy's
			// write time unchanged.
			Run(folder, "Draw");
			Xunit.Assert.Equal(built, System.IO.File.GetLastWriteTime(dllFile));
			// Setting the template's time one second after the proxy's makes it newer, so the
			// third run must rebuild.
			System.IO.File.SetLastWriteTime(System.IO.Path.Combine(folder, "ProxyDllTemplate.tpl"), built.AddSeconds(1));
			Run(folder, "Draw");
			Xunit.Assert.NotEqual(built, System.IO.File.GetLastWriteTime(dllFile));
		}
		
		[Xunit.Fact]
		public void TemplateThatDoesNotCompileFailsTheLoad()
		{
			string folder = NewFolder();
			System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "ProxyDllTemplate.tpl"), "not C#");
			var process = Run(folder, "Draw");
			// A template that fails to compile must give a nonzero exit code and the compile error
			// on standard error.
			Xunit.Assert.NotEqual(0, process.ExitCode);
			Xunit.Assert.Contains("Failed to compile assembly from source!", process.StandardError.ReadToEnd());
		}
	}
}
