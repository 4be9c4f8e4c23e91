/*
 * Registers itself with the static Toaster on Awake and shows each toast as a prefab instance
 * under a serving plate. A ContentId is first resolved to a localized string, and that string
 * fills the prefab text's dynamic placeholder. A coroutine destroys each toast after toastAge
 * seconds. When the plate is full, the oldest child is destroyed before the new toast is added.
 */
using System.Collections;
using Assets.External.Localization.Scripts.Localization.Components;
using Assets.External.Localization.Scripts.Localization.Core;
using Assets.External.Localization.Scripts.Localization.Data;
using Assets.Scripts.Utilities;
using Assets.Scripts.Utilities.Extensions;
using RalneVia;
using UnityEngine;

namespace Assets.Scripts.UI
{
	public partial class ToasterManager : DJBehaviour, RalneVia.SingletonSystem.Singleton, IToaster
	{
		[Tooltip("What you serve your toast on")]
		[SerializeField]
		private Transform servingPlate;
        
		[Tooltip("Maximum number of toasts allowed to be on the platter")]
		[SerializeField]
		private int maxServingSize;
    
		[Tooltip("How long until a toast is disposed of")]
		[SerializeField]
		private float toastAge;
		[SerializeField] 
		private LocalizationManager localizationManager;
		[SerializeField]
		private GameObject toastPrefab;

		protected override void Awake()
		{
			base.Awake();
			Toaster.RegisterToaster(this);
		}

		public void QueueToast(ContentId slice)
		{
			if (slice == null)
			{
				LogError("Empty toast provided! I'd rather show nothing than something broken :)");
				return;
			}
			
			QueueToast(localizationManager.GetLocalizedTextString(slice));
		}

		public void QueueToast(string slice)
		{
			if (string.IsNullOrEmpty(slice))
			{
				LogError("Empty toast provided! I'd rather show nothing than something broken :)");
				return;
			}

			// Destroy is deferred to the end of the frame, so the old child still counts until
			// then. For example, with maxServingSize 3 and three toasts showing, the oldest is
			// scheduled for removal and four children exist briefly.
			if (servingPlate.transform.childCount >= maxServingSize)
				Destroy(servingPlate.transform.GetChild(0).gameObject);

			var current = Instantiate(toastPrefab, servingPlate);

			var textMesh = current.GetComponent<LocalizedTextSetter>();

			// The closure captures slice, so the placeholder yields this string whenever the text
			// refreshes.
			textMesh.AddReplacementAndUpdate(PlaceholderId.Dynamic, () => slice);
			
			StartCoroutine(ConsumeToast(current, toastAge));
		}

		public void ClearAllToast()
		{
			foreach (Transform toast in servingPlate.transform)
			{
				Destroy(toast.gameObject);
			}
		}

		private IEnumerator ConsumeToast(GameObject toast, float age)
		{
			yield return new WaitForSeconds(age);

			// The toast may already have been removed by the overflow rule or by ClearAllToast.
			// Unity's equality makes a destroyed object compare equal to null here.
			if (toast != null)
				Destroy(toast);
		}
	}
}
