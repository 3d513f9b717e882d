/*
 * Base inspector for RemCon components that shows their cache folder on disk: its total file size,
 * plus buttons to open the folder or delete its files. On enable it reads the non-public TempDir
 * and CacheDir properties of RemCon<TSelf, TData> from the target by reflection and resolves them
 * to full paths.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;

namespace TVRemConLib
{
	public abstract class RemConEditor<TSelf, TData> : Editor where TSelf : RemCon<TSelf, TData> where TData : class
	{
		private DirectoryInfo _tempDir;
		private DirectoryInfo _cacheDir;

		protected TSelf Target => (TSelf) target;

		protected virtual void OnEnable()
		{
			var baseType = typeof(RemCon<TSelf, TData>);
			var flags = BindingFlags.Instance | BindingFlags.NonPublic;

			_tempDir = new DirectoryInfo( Path.GetFullPath( (string) baseType.GetProperty( "TempDir", flags ).GetValue( target ) ) );
			_cacheDir = new DirectoryInfo( Path.GetFullPath( (string) baseType.GetProperty( "CacheDir", flags ).GetValue( target ) ) );
		}

		private struct Owner
		{
			public readonly Component Component;
			public readonly Slot Slot;
		}

		public class Slot
		{
		}

		public override void OnInspectorGUI()
		{
			GUILayout.Label( "Cache Directory", EditorStyles.boldLabel );
			// The folder is created first, so a missing cache shows size zero instead of throwing
			// on enumeration. Only files directly inside it are counted and deleted.
			Directory.CreateDirectory( _cacheDir.FullName );
			EditorGUILayout.LabelField( $"Size: {VelveRia.HumanReadable.Size(_cacheDir.EnumerateFiles().Sum(f => f.Length))}" );

			if (GUILayout.Button( "Open Cache Directory" ))
			{
				System.Diagnostics.Process.Start( _cacheDir.FullName );
			}

			if (GUILayout.Button( "Clear Cache Directory" ))
			{
				foreach (var file in _cacheDir.EnumerateFiles())
					file.Delete();
			}
		}
	}
}
