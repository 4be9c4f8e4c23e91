using System;
using UnityEngine;

namespace Assets.Scripts.Utilities
{
	/// <summary>
	/// This is a "safe" way of referencing scenes in the editor and playing then
	/// using SceneManager.LoadScene(). NOT an asset reference, this uses the editor
	/// scene name through a secret life hack method that has been compiled down into
	/// a deviously simple implicit operator for strings. So you have to use
	/// SceneManager.LoadScene(mySceneField) image powerful i am
	/// https://forum.unity.com/threads/how-do-i-simplify-scene-loading.713077/
	/// </summary>
	[Serializable]
	public class SceneField 
	{
		/// <summary>
		/// Holds the scene asset for the inspector. Only m_SceneName is read at runtime.
		/// </summary>
		[SerializeField] private UnityEngine.Object m_SceneAsset;
		[SerializeField] private string m_SceneName = string.Empty;

		// makes it work with the existing Unity methods (LoadLevel/LoadScene)
		public static implicit operator string(SceneField sceneField)
		{
			// A null sceneField throws NullReferenceException here instead of producing a null
			// string.
			return sceneField.SceneName;
		}

		public UnityEngine.Object SceneAsset => m_SceneAsset;

		public string SceneName => m_SceneName;
	}
}
