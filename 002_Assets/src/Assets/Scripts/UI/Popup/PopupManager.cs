/*
 * Manages popups through per-layer queues. Awake indexes registered prefabs by their PopupID and
 * builds one parent object, one FIFO queue and one occupancy slot for each PopupLayer value.
 * QueuePopup enqueues a request and shows it at once only if its layer is empty. HidePopup plays
 * the exit animation, frees the slot and then pulls the next queued request for that layer. After
 * each show or hide, UpdateModal places a darkened background under the highest layer holding a
 * darkening popup. The manager registers itself as a singleton in Awake and removes itself in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Utilities;
using DG.Tweening;
using RalneVia;
using RalneVia.DJLogging;
using RalneVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup {
    public partial class PopupManager : DJBehaviour, RalneVia.SingletonSystem.Singleton {
        [SerializeField] private PopupID informationModalId;
        [SerializeField] private GameObject[] popupList;
        [SerializeField] private GameObject layerPrefab;
        [SerializeField] private GameObject modal;

        private Dictionary<PopupLayer, GameObject> layerParents = new Dictionary<PopupLayer, GameObject>();
        /// <summary>
        /// Holds the instance currently shown on each layer, or null when the layer is free; a
        /// layer shows one popup at a time.
        /// </summary>
        private Dictionary<PopupLayer, GameObject> layerOccupancy = new Dictionary<PopupLayer, GameObject>();
        private Dictionary<PopupLayer, Queue<PopupData>> popupQueue = new Dictionary<PopupLayer, Queue<PopupData>>();

        public PopupID InformationModalId { get { return informationModalId; } }

        private partial class Popup {
            /// <summary>
            /// The layer is read from the prefab's PopupRegistration at construction; Awake skips
            /// prefabs that lack that component before reaching here.
            /// </summary>
            public Popup(GameObject go, GameObject manager) {
                this.go = go;
                this.manager = manager;

                var registration = go.GetComponent<PopupRegistration>();
                layer = registration.Layer;
            }

            private GameObject go;
            private GameObject manager;
            public GameObject goInstance;
            public bool showing;
            public bool spawned;
            public PopupLayer layer;
            public PopupRegistration Registration { get; private set; }
            private PopupAnimator popupAnimator;

            public void Spawn(bool visible = true, Transform parent = null) {
                // The instance is created once and reused on later shows; it starts inactive, and
                // PopupAnimator.Show activates it.
                if (!spawned) {
                    goInstance = GameObject.Instantiate(go, parent == null ? manager.transform : parent);
                    goInstance.SetActive(false);

                    Registration = goInstance.GetComponent<PopupRegistration>();
                    spawned = true;
                    popupAnimator = goInstance.GetComponent<PopupAnimator>();
                    if (popupAnimator == null) {
                        DJLog.LogWarning("% does not have a PopupAnimator component. It will be automatically added, but to avoid this message in the future you should select \"Add Popup Animator\" in the context menu of the PopupRegistration component on the % prefab.", goInstance.name, goInstance.name);
                        popupAnimator = PopupRegistrationUtils.AddPopupAnimator(Registration);
                    }
                }
                if (visible) {
                    // Moving it to the last sibling draws the popup above others in the same layer
                    // parent.
                    goInstance.transform.SetAsLastSibling();
                    popupAnimator.Show();
                }
            }

            public void Hide(Action onComplete) {
                popupAnimator.Hide(onComplete);
            }

            public void Remove() {
                // Clearing the flag lets the next Spawn create a fresh instance.
                spawned = false;
                GameObject.Destroy(goInstance);
            }
        }

        private Dictionary<PopupID, Popup> popups = new Dictionary<PopupID, Popup>();

        protected override void Awake() {
            base.Awake();
            Singletons.Register(this);

            foreach (var popupPrefab in popupList) {
                var popup = popupPrefab.GetComponent<PopupRegistration>();
                if (popup == null) {
                    LogError("Invalid prefab '%' provided to PopupManager, no PopupRegistration component found.", popupPrefab.name);
                    continue;
                }
                // A later prefab with the same Identifier replaces the earlier entry.
                popups[popup.Identifier] = new Popup(popupPrefab, gameObject);
            }
            
            // Enum.GetValues returns values in ascending order, so parents for higher layers are
            // created later and, as later siblings, draw on top.
            var levelList = Enum.GetValues(typeof(PopupLayer));
            foreach (PopupLayer level in levelList) {
                var go = GameObject.Instantiate(layerPrefab, gameObject.transform);
                go.name = level.ToString();
                layerParents[level] = go;
                popupQueue[level] = new Queue<PopupData>();
                layerOccupancy[level] = null;
            }

            // Alpha starts at zero so the first ShowModal fades in from transparent.
            modal.GetComponent<Image>().DOFade(0, 0f);
            modal.SetActive(false);
        }

        public void QueuePopup(PopupID id, System.Action<GameObject> showCallback = null)
        {
            if (!popups.ContainsKey(id))
            {
                LogError("Invalid PopupID '%' provided, please make sure to register your popup in %'s popup manager", id.name, gameObject.name);
                return;
            }

            var popup = popups[id];

            var data = new PopupData(id, showCallback);
            // The request always goes into the queue first, which keeps AttemptSpawn's Dequeue
            // from running on an empty queue.
            popupQueue[popup.layer].Enqueue(data);
            AttemptSpawn(popup.layer);
        }

        private void AttemptSpawn(PopupLayer layer) {
            // When the layer is busy, the request waits until HidePopup frees it.
            if (layerOccupancy[layer] == null) {
                ShowPopup(popupQueue[layer].Dequeue());
            }
        }

        private void ShowPopup(PopupData data) {
            try
            {
                var popup = popups[data.PopupID];
                popup.Spawn(true, layerParents[popup.layer].transform);
                popup.showing = true;
                layerOccupancy[popup.layer] = popups[data.PopupID].goInstance;

                // Exceptions from spawning or from listeners are caught and logged, so a failing
                // popup does not propagate an error to the caller.
                OnShow.Invoke(data.PopupID);
                popup.Registration.OnShow.Invoke();
                // Subscribing here lets PopupRegistration.HideMyself reach this manager; HidePopup
                // removes the subscription so it is not doubled on the next show.
                popup.Registration.OnHideRequested += HidePopup;
                UpdateModal();
                data.Callback.Fire(popups[data.PopupID].goInstance);
            }
            catch (Exception e)
            {   
                LogError("Error showing popup %, exception: %", data.PopupID == null ? "NULL" : data.PopupID.name, e);
            }
        }

        public void HidePopup(PopupID id) {
            var instance = popups[id];
            // The showing flag makes a second call during the exit animation a no-op.
            if (instance.showing) {
                instance.showing = false;
                instance.Hide(() => {
                    OnHide.Invoke(id);
                    // The slot is freed only once the exit animation completes, so a queued popup
                    // on the same layer appears after the old one has left.
                    layerOccupancy[instance.layer] = null;
                    instance.Registration.OnHide.Invoke();
                    instance.Registration.OnHideRequested -= HidePopup;

                    // Spawn the next popup in the queue, if there is one
                    if (popupQueue[instance.layer].Count > 0) {
                        AttemptSpawn(instance.layer);
                    }
                    UpdateModal();
                });
            }
        }

        public void ModalAction() {
            PopupRegistration modalPopup = null;
            // Walks layers from highest to lowest and stops at the first occupied one; lower
            // layers are not considered, even if that top popup is not closable.
            var values = Enum.GetValues(typeof(PopupLayer)).Cast<PopupLayer>().Reverse().GetEnumerator();
            while (values.MoveNext()) {
                if (layerOccupancy[values.Current] != null) {
                    modalPopup = layerOccupancy[values.Current].GetComponent<PopupRegistration>();
                    break;
                }
            }

            // Only a top popup whose ModalBehavior is Closing is hidden here; otherwise the call
            // does nothing.
            if (modalPopup == null || modalPopup.ModalBehavior != ModalBackgroundBehavior.Closing)
                return;

            HidePopup(modalPopup.Identifier);
        }

        private void UpdateModal() {
            PopupRegistration popupToAnchor = null;

            var values = Enum.GetValues(typeof(PopupLayer)).Cast<PopupLayer>().Reverse().GetEnumerator();
            while (values.MoveNext()) {
                var level = values.Current;
                if (layerOccupancy[level] != null) {
                    var popup = layerOccupancy[level].GetComponent<PopupRegistration>();
                    // The activeInHierarchy check skips an occupant that is not currently
                    // displayed.
                    if (popup != null && popup.ModalBackgroundStyle == ModalBackgroundStyle.Darkened && popup.gameObject.activeInHierarchy)
                    {
                        popupToAnchor = popup;
                        break;
                    }
                }
            }

            if (popupToAnchor != null) {
                ShowModal();
                // The modal is moved to the sibling slot one before the anchored layer's parent.
                // For example, a parent at index 3 puts the modal at index 2, and a parent at
                // index 0 puts it first.
                var parentIndex = layerParents[popupToAnchor.Layer].transform.GetSiblingIndex();
                if (parentIndex > 0)
                    modal.transform.SetSiblingIndex(parentIndex - 1);
                else 
                    modal.transform.SetAsFirstSibling();
            } else {
                HideModal();
            }
        }

        private void ShowModal() {
            // Killing running tweens stops a pending HideModal fade from deactivating the modal
            // after it has been shown again.
            modal.GetComponent<Image>().DOKill();
            modal.SetActive(true);
            if (OnModalShowingChanged != null) OnModalShowingChanged(true);
            modal.GetComponent<Image>().DOFade(0.7f, 0.25f);
        }

        private void HideModal() {
            modal.GetComponent<Image>().DOFade(0f, 0.25f).OnComplete(() => {
                modal.SetActive(false);
                // Listeners hear false only after the fade-out ends, but they hear true at the
                // start of ShowModal.
                if (OnModalShowingChanged != null) OnModalShowingChanged(false);
            });
        }

        public bool IsPopupVisible()
        {
            foreach (var kvp in popups)
            {
                var instance = kvp.Value;
                // An instance in the middle of its exit animation still counts as visible until it
                // is deactivated.
                if (instance.goInstance != null && instance.goInstance.activeInHierarchy)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnDestroy() {
            Singletons.Remove<PopupManager>();
        }

        public PopupIdEvent OnShow;
        public PopupIdEvent OnHide;
        public Action<bool> OnModalShowingChanged;
    }
}
