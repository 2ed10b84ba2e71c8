// Stands in for the scene files: the objects each scene holds that the scripts enumerate rather than name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	internal static class SceneObjects
	{
		internal static void Make(string scene)
		{
		}
	}
}
