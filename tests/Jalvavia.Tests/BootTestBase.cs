using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Managers;
using UnityEngine;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Boots the shipped game as the host does: the shipped Resources, the DSP server stand-in and a
	/// root object with LoadingController. The Resources are a copy whose DSP settings name a free
	/// port, so a running host does not stand in the way.
	/// </summary>
	public abstract class BootTestBase : CoreTestBase, IDisposable
	{
		private static string _shippedCopy;

		protected DspServer Server;

		protected static string ShippedResources
		{
			get
			{
				if (_shippedCopy == null)
				{
					string source = Path.Combine(AppContext.BaseDirectory, "Resources");
					string copy = Path.Combine(Path.GetTempPath(), "jalvavia-shipped-" + Guid.NewGuid().ToString("N"));
					foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
					{
						string target = Path.Combine(copy, Path.GetRelativePath(source, file));
						Directory.CreateDirectory(Path.GetDirectoryName(target));
						File.Copy(file, target);
					}
					TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
					probe.Start();
					int port = ((IPEndPoint)probe.LocalEndpoint).Port;
					probe.Stop();
					string dsp = Path.Combine(copy, "Data", "DSP.json");
					File.WriteAllText(dsp, File.ReadAllText(dsp).Replace(":5127/", ":" + port + "/"));
					_shippedCopy = copy;
				}
				return _shippedCopy;
			}
		}

		/// <summary>Boots and runs frames until the main menu is up.</summary>
		protected void Boot()
		{
			Resources.RootFolder = ShippedResources;
			// A fresh process: licences that earlier tests loaded into ContentManager are forgotten.
			((System.Collections.IDictionary)typeof(ContentManager).GetField("_licenses", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			Server = DspServer.FromSettings(File.ReadAllText(Path.Combine(ShippedResources, "Data", "DSP.json")));
			Server.Start();
			new GameObject("LoadingController").AddComponent<LoadingController>();
			RunFramesUntil(() => Application.loadedLevelName == "MainMenuScene" && UnityEngine.Object.FindObjectOfType<Teldelix.Jalvavia.UI.MainMenuView>() != null);
		}

		public new void Dispose()
		{
			if (Server != null)
			{
				Server.Dispose();
			}
			base.Dispose();
		}
	}
}
