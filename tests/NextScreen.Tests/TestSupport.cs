using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Ralvanex.NextScreen;
using Ralvanex.NextScreen.NextScreenViewer;
using System.Windows.Forms;

/// <summary>
/// Reaches the programs' private members, resets the program folder and answers message boxes.
/// </summary>
static class TestSupport
{
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	[DllImport("__Internal")]
	static extern int mono_runtime_set_main_args(int argc, string[] argv);

	static TestSupport()
	{
		// Under dotnet test the process is the test host, whose folder would be the programs'
		// folder (Application.StartupPath); the tests run as if NsViewer.exe was started from the
		// folder they are built into, beside the stand-ins.
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NsViewer.exe");
		mono_runtime_set_main_args(1, new[] { exe });
	}

	public static string ProgramFolder
	{
		get { return Application.StartupPath; }
	}

	/// <summary>Removes the settings file and the data and upload folders.</summary>
	public static void ResetProgramFolder()
	{
		File.Delete(Path.Combine(ProgramFolder, "NsViewerConfig.xml"));
		foreach (string dir in new[] { "data", "upload" })
		{
			string path = Path.Combine(ProgramFolder, dir);
			if (Directory.Exists(path))
			{
				Directory.Delete(path, true);
			}
		}
	}

	/// <summary>
	/// An NsViewer made without its constructor (whose licence check ends the process), with the
	/// fields its constructor would set from the settings file.
	/// </summary>
	public static NsViewer Viewer()
	{
		NsViewer viewer = (NsViewer)FormatterServices.GetUninitializedObject(typeof(NsViewer));
		GC.SuppressFinalize(viewer);
		// Its window part is made by Form's own constructor, so the screens can be owned by it.
		typeof(Form).GetConstructor(Type.EmptyTypes).Invoke(viewer, null);
		Config config = new Config();
		config.GetConfigAll();
		Set(viewer, "config", config);
		Set(viewer, "log", new NsLog(Path.Combine(config.DataDir, "Log", "Viewer", "ViewerLog.txt"), 30));
		Set(viewer, "currentStageFile", "");
		Set(viewer, "previewStageName", "");
		Set(viewer, "stageStatus", "stopped");
		Call(viewer, "GetConfig");
		return viewer;
	}

	/// <summary>Pumps window messages until done() holds or ms pass; returns done().</summary>
	public static bool WaitFor(Func<bool> done, int ms)
	{
		int end = Environment.TickCount + ms;
		while (!done() && Environment.TickCount - end < 0)
		{
			Application.DoEvents();
			System.Threading.Thread.Sleep(10);
		}
		return done();
	}

	public static object Call(object target, string name, params object[] args)
	{
		Type type = target as Type ?? target.GetType();
		MethodInfo method = null;
		for (Type t = type; method == null && t != null; t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(Any | BindingFlags.DeclaredOnly))
			{
				if (m.Name == name && m.GetParameters().Length == args.Length)
				{
					method = m;
				}
			}
		}
		try
		{
			return method.Invoke(target is Type ? null : target, args);
		}
		catch (TargetInvocationException ex)
		{
			throw ex.InnerException;
		}
	}

	public static T Get<T>(object target, string name)
	{
		return (T)FindField(target.GetType(), name).GetValue(target);
	}

	public static void Set(object target, string name, object value)
	{
		FindField(target.GetType(), name).SetValue(target, value);
	}

	static FieldInfo FindField(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return f;
			}
		}
		throw new MissingFieldException(type.Name, name);
	}

	/// <summary>
	/// Runs action and answers the first message box it shows; returns that box's text, or null
	/// when it showed none.
	/// </summary>
	public static string AnswerMessageBox(DialogResult answer, Action action)
	{
		string text = null;
		Timer timer = new Timer();
		timer.Interval = 100;
		timer.Tick += delegate
		{
			foreach (Form form in Application.OpenForms)
			{
				if (form.GetType().Name == "MessageBoxForm")
				{
					timer.Stop();
					text = Get<string>(form, "msgbox_text");
					form.DialogResult = answer;
					return;
				}
			}
		};
		timer.Start();
		try
		{
			action();
		}
		finally
		{
			timer.Stop();
			timer.Dispose();
		}
		return text;
	}
}
