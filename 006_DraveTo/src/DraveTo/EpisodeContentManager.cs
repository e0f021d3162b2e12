using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ContentManifestExtensions;

namespace DraveTo
{
	/// <summary>
	/// Content of one episode and the asset modules it depends on. Each module M is the folder M
	/// under the content directory (the output of its content project), holding its Episode
	/// descriptor as the asset "M/M" and its Manifest as "M/Manifest". A name listed in the
	/// episode's manifest, else in a dependency's (in order), loads from that module's folder;
	/// any other name loads from the content directory itself. With no episode name (the editor)
	/// nothing is resolved.
	/// </summary>
	public class EpisodeContentManager : ContentManager
	{
		public Episode Module { get; private set; }

		// The loaded modules and, at the same index, the folder each was loaded from.
		private List<Episode> Modules = new List<Episode>();
		private List<string> Folders = new List<string>();

		public EpisodeContentManager(IServiceProvider services, string contentDirectory, string episodeName)
			: base(services, contentDirectory)
		{
			if (String.IsNullOrEmpty(episodeName))
				return;

			Module = LoadModule(episodeName);
			foreach (string Dependency in Module.Dependencies)
				LoadModule(Dependency);
		}

		private Episode LoadModule(string Name)
		{
			Episode Loaded;
			try { Loaded = base.Load<Episode>(Name + "/" + Name); }
			catch (ContentLoadException) { throw new EpisodeNotFoundException(); }

			try { Loaded.Manifest = base.Load<Manifest>(Name + "/Manifest"); }
			catch (ContentLoadException) { throw new ManifestNotFoundException(); }

			Modules.Add(Loaded);
			Folders.Add(Name);
			return Loaded;
		}

		public override T Load<T>(string assetName)
		{
			for (int i = 0; i < Modules.Count; i++)
			{
				foreach (Entry E in Modules[i].Manifest.Entries)
				{
					if (E.Name == assetName)
						return base.Load<T>(Folders[i] + "/" + assetName);
				}
			}
			return base.Load<T>(assetName);
		}

		/// <summary>
		/// Null for a null or empty name and for a texture that cannot be loaded.
		/// </summary>
		public Texture2D GetTexture(string name)
		{
			if (String.IsNullOrEmpty(name))
				return null;
			try { return Load<Texture2D>(name); }
			catch (ContentLoadException) { return null; }
		}
	}
}
