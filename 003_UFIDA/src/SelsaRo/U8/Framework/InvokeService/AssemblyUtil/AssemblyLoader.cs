/*
 * Loads dependent assemblies from one probe directory: a process-wide AssemblyResolve handler
 * turns a requested name into a .dll path there and loads it with LoadFrom. The directory is a
 * single static field that the static constructor sets from the calling assembly's location and
 * that each instance constructor overwrites, so the most recently built loader decides all later
 * lookups.
 */
using System;
using System.Reflection;
using System.IO;
namespace SelsaRo.U8.Framework.InvokeService.AssemblyUtil
{
  public class AssemblyLoader
  {
	  static AssemblyLoader()
	  {
		  _referPath = Path.GetDirectoryName(	  Assembly.GetCallingAssembly().Location);

		  AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
	  }
	 
      public AssemblyLoader()
      {
        _referPath = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);
        InitialAppDomain();
      }
      public AssemblyLoader(string referPath)
      {
        _referPath =referPath;
        InitialAppDomain();
      }

      private void InitialAppDomain()
      {
        // Each instance adds one more AssemblyLoad handler, and none is removed.
        AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(OnAssemblyLoaded);
      }


      private void OnAssemblyLoaded(object sender, AssemblyLoadEventArgs args)
      {
        // A dynamic (in-memory) assembly has no location: reading it would throw into the code defining it.
        if (args.LoadedAssembly.IsDynamic) return;
        string[] strs = args.LoadedAssembly.Location.Split('\\');
        string fileName = strs[strs.Length - 1];
		 string message = string.Format( "Loaded Assembly:{0}", args.LoadedAssembly.Location );
      }

      private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
      {
          // Satellite resource requests get null so the runtime uses its default lookup; any name
          // containing .resources, in any letter case, takes this path.
          if (args.Name.ToLower().Contains(".resources"))
          {
              return null;
          }
        string[] strs = args.Name.Split(new Char[]{','}, 2);
        String assemblyFile = strs[0] + ".dll";
       
        //直接使用构造Assembly 不能造成程序集间的引用  改为LoadFrom()方式
        String assemblyPath = Path.Combine(_referPath, assemblyFile); 
        Assembly CurrentAssembly = null;
        try
        {
			
            CurrentAssembly = Assembly.LoadFrom(assemblyPath);

			string message = string.Format( "Succeed Load Assembly:{0} Succeed!", assemblyPath );
        }
        catch (Exception ex)
        {
			string message = string.Format( "Load Assembly:{0} Failed!\nEX:{1}", assemblyPath, ex.Message );
        }
        // Null after a failed load lets the original request fail as it would without the handler.
        return CurrentAssembly;
      }
	
	  /// <summary>
	  /// 当前已加载的程序集
	  /// </summary>
	  /// <returns></returns>
	  private string GetCurrentAssemblyPath()
	  {
		  return Assembly.GetCallingAssembly().Location;
        }

       private static string _referPath;
  }
}
