/*
 * Maps Unity build targets to the Lenson API platform enum, so editor code can ask for an asset
 * bundle upload URL using a BuildTarget.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEditor;

public static class LensonApiEditor
{
	public static class V2
	{
		public static readonly Dictionary<BuildTarget, LensonApi.V2.Platform> PlatformDict = new()
		{
			{ BuildTarget.StandaloneWindows, LensonApi.V2.Platform.Windows },
			{ BuildTarget.Android, LensonApi.V2.Platform.Android },
			{ BuildTarget.iOS, LensonApi.V2.Platform.iOS },
		};
		
		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for any build target not listed in
		/// PlatformDict.
		/// </summary>
		public static LensonApi.ApiRequest<LensonApi.V2.UploadUrl> GetAssetBundleUploadUrl(string apiKey, string modelId, BuildTarget platform) =>
			LensonApi.V2.GetAssetBundleUploadUrl(apiKey, modelId, PlatformDict[platform]);
	}
}
