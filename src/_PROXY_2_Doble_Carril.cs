/*
 * Forwards four parameterless calls to a type in a separately compiled proxy assembly, reached by
 * reflection. The static constructor decides whether the proxy DLL beside this assembly must be
 * rebuilt from a template found next to the host executable. If so, it compiles the DLL, and in
 * every case it then loads it, caches the four methods and creates one shared instance used by
 * every object of this class.
 */
#pragma warning disable 1591

namespace Subassembly
{
	internal class Doble_Carril
	{
		private static object _subassemblyProxy;
		private static System.Reflection.MethodInfo _DrawMethod;
		private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
		private static System.Reflection.MethodInfo _GetInputParametersMethod;
		private static System.Reflection.MethodInfo _GetOutputParametersMethod;
		
		static Doble_Carril()
		{
			_subassemblyProxy = null;
			_DrawMethod = null;
			_GetLogicalNamesMethod = null;
			_GetInputParametersMethod = null;
			_GetOutputParametersMethod = null;
			
			string currentAssemblyFolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			string dllFile = System.IO.Path.Combine(currentAssemblyFolder, "f7f8ec4768c040d592941715b09a86a9_Proxy.dll");
			string proxyDllTemplateFolder = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
			string proxyDllTemplate = System.IO.Path.Combine(proxyDllTemplateFolder, "ProxyDllTemplate.tpl");
			bool shouldCompile = false;
			
			// Rebuild when the DLL is absent, or when the template exists and was written after
			// the DLL; if only the DLL exists, it is reused as is.
			if (false == System.IO.File.Exists(dllFile))
			{
				shouldCompile = true;
			}
			else if (System.IO.File.Exists(proxyDllTemplate))
			{
				var dllWrittenTime = System.IO.File.GetLastWriteTime(dllFile);
				var proxyDllTemplateWriteTime = System.IO.File.GetLastWriteTime(proxyDllTemplate);
				if (dllWrittenTime < proxyDllTemplateWriteTime)
				{
					shouldCompile = true;
				}
			}
			else
			{
				// Do nothing.
			}
			
			if (shouldCompile)
			{
				string templateContent = System.IO.File.ReadAllText(proxyDllTemplate);
				// The class name substituted here must match the type name that InitializeMethods
				// looks up.
				string sourceCodes = templateContent.Replace("%SubassemblyClassName_Proxy%", "Doble_Carril");
				sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "f7f8ec4768c040d592941715b09a86a9");
				sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.5.131.0");
				
				string[] assembliesReferenced = { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
				
				// The old DLL is removed so the compiler writes a fresh file at the same path.
				if (System.IO.File.Exists(dllFile))
				{
					System.IO.File.Delete(dllFile);
				}
				
				CompileCodes(sourceCodes, assembliesReferenced, dllFile);
			}
			
			// Any exception thrown in this static constructor reaches callers wrapped in
			// TypeInitializationException on first use of the class.
			InitializeMethods(dllFile);
		}
		
		private static void InitializeMethods(string dllFile)
		{
			try
			{
				var subassemblyProxyAssembly = System.Reflection.Assembly.LoadFrom(dllFile);
				// Passing true makes GetType throw when the type is missing instead of returning
				// null.
				var type = subassemblyProxyAssembly.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Doble_Carril", true);
				
				_DrawMethod = type.GetMethod("Draw");
				_GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
				_GetInputParametersMethod = type.GetMethod("GetInputParameters");
				_GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
				
				// Create an instance of subassembly definition.
				// Subassembly definition type is defined in the proxy assembly.
				_subassemblyProxy = System.Activator.CreateInstance(type);
			}
			catch (System.Exception e)
			{
				throw new System.ApplicationException("Failed to load the proxy library " + dllFile + "!", e);
			}
		}
		
		private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
		{
			// The third argument requests debug information; with GenerateExecutable false the
			// output is a library.
			var parameters = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
			parameters.GenerateExecutable = false;
			
			using (var csc = new Microsoft.CSharp.CSharpCodeProvider())
			{
				System.CodeDom.Compiler.CompilerResults rs = csc.CompileAssemblyFromSource(parameters, sourceCodes);
				if (rs.Errors.HasErrors)
				{
					// Each CompilerError's text is placed on its own line of the message.
					throw new System.ApplicationException("Failed to compile assembly from source!" + System.Environment.NewLine + string.Join(System.Environment.NewLine, System.Linq.Enumerable.Cast<System.CodeDom.Compiler.CompilerError>(rs.Errors)));
				}
			}			
		}
		
		/// <summary>	
		/// Redirect to the Draw function defined in the source code.
		/// </summary>
		public void Draw()
		{
			// Null arguments match the parameterless target; any return value is discarded, and
			// exceptions from the target arrive wrapped in TargetInvocationException.
			_DrawMethod.Invoke(_subassemblyProxy, null);
		}
		
		public void GetLogicalNames()
		{
			// Uses the same shared proxy instance as Draw.
			_GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
		}
		
		public void GetOutputParameters()
		{
			_GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
		}
		
		public void GetInputParameters()
		{
			_GetInputParametersMethod.Invoke(_subassemblyProxy, null);
		}
	}
}
#pragma warning restore 1591
