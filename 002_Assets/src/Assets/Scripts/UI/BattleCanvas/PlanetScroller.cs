/*
 * Horizontal carousel of planet views inside a scroll rect. CreatePlanet adds one view per planet,
 * and Initialize must run afterwards to space the views, record each one's snap offset and jump to
 * the starting planet. While scrolling, each view is scaled by its distance from the container
 * position and the nearest planet is tracked. Ending a drag snaps to that planet and reports it.
 * SetActive plays show or hide tweens, delaying the player's neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Metagame;
using Assets.Scripts.Utilities.Properties;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.BattleCanvas
{
    public class PlanetScroller : ScrollHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Raised when the nearest planet changes, but not when the first nearest planet is found.
        /// </summary>
        public Action<Planet> OnPlanetChanged;
        public Action OnDragBegin;
        public Action<Planet> OnDragEnd;

        [SerializeField] private PlanetView planetPrefab;
        [SerializeField] private RectTransform contentContainer;

        [SerializeField] private Reorderable_TweenCue infoSwapTweenCues;
        private Dictionary<Planet, PlanetView> planetViews = new Dictionary<Planet, PlanetView>();

        private Planet playerPlanet;
        private Planet nearestPlanet;

        [SerializeField] private Vector3 maxPlanetScale = Vector3.one;
        [SerializeField] private Vector3 minPlanetScale = new Vector3(0.85f, 0.85f, 0.85f);
        [SerializeField] private float minPlanetSpacing = 1550;
        /// <summary>
        /// Set in Initialize to the larger of minPlanetSpacing and half the scroller's width. It
        /// also serves as the distance at which a view reaches its minimum scale.
        /// </summary>
        private float planetSpacing;

        // Tweening Variables
        private float leftPlanetDelay = UISettings.FramesToSeconds(10);
        private float rightPlanetDelay = UISettings.FramesToSeconds(14);

        private Planet previousPlanet
        {
            get
            {
                // Found by Index, so this relies on neighbours having indices one apart; null when
                // no planet has that index.
                return planetViews.Keys.FirstOrDefault(p => p.Index == playerPlanet.Index - 1);
            }
        }

        private Planet nextPlanet
        {
            get
            {
                return planetViews.Keys.FirstOrDefault(p => p.Index == playerPlanet.Index + 1);
            }
        }

        public void CreatePlanet(Planet planet)
        {
            // The prefab is switched on so the clone starts active, then off again so the template
            // itself stays hidden.
            planetPrefab.gameObject.SetActive(true);
            var planetView = Instantiate(planetPrefab, contentContainer, false);
            planetView.Initialize(planet);
            planetPrefab.gameObject.SetActive(false);

            // Indexer assignment overwrites any earlier entry for the same planet.
            planetViews[planet] = planetView;
        }

        public void Initialize(Planet startingPlanet)
        {
            playerPlanet = startingPlanet;
            // A 800-wide scroller gives max(1550, 400) = 1550; a 4000-wide one gives 2000.
            planetSpacing = Mathf.Max(minPlanetSpacing, GetComponent<RectTransform>().rect.width / 2);
            contentContainer.GetComponent<HorizontalLayoutGroup>().spacing = planetSpacing;

            // Forces the layout group to place the views now, so the world positions read below
            // are current.
            Canvas.ForceUpdateCanvases();

            foreach (var planetView in planetViews)
            {
                // The container's local x minus the view's local x is the anchoredPosition.x that
                // centres this view. For example, a view 1550 right of the container origin gives
                // -1550.
                planetView.Value.CorrespondingContainerPosition = scrollRect.transform.InverseTransformPoint(contentContainer.position).x - scrollRect.transform.InverseTransformPoint(planetView.Value.transform.position).x;
                // Every view starts hidden instantly, with the starting planet in its primary
                // (shrunken, still visible) state.
                planetView.Value.SetActive(false, planetView.Key == startingPlanet, true);
            }

            Vector2 newContainerPosition = scrollRect.transform.InverseTransformPoint(contentContainer.position) - scrollRect.transform.InverseTransformPoint(planetViews[startingPlanet].transform.position);
            // Only the horizontal offset is applied; the vertical position stays at zero.
            newContainerPosition.y = 0;
            contentContainer.anchoredPosition = newContainerPosition;
        }

        public void SetActive(bool active)
        {
            float normalDelay = 0f;
            if (!active)
            {
                // Hiding also eases the container back to the player's planet.
                contentContainer.DOAnchorPosX(planetViews[playerPlanet].CorrespondingContainerPosition, 0.25f).SetEase(Ease.OutBack);
            }

            foreach (var planetView in planetViews)
            {
                if (planetView.Key == playerPlanet)
                {
                    normalDelay = 0f;
                }
                else if (planetView.Key == previousPlanet)
                {
                    normalDelay = leftPlanetDelay;
                }
                else if (planetView.Key == nextPlanet)
                {
                    normalDelay = rightPlanetDelay;
                }
                // The player's planet gets 0.25s, the previous one leftPlanetDelay + 0.25 and the
                // next one rightPlanetDelay + 0.25.
                normalDelay += 0.25f;

                planetView.Value.SetActive(active, planetView.Key == playerPlanet, false, normalDelay);
            }
        }

        protected override void OnScroll(Vector2 position)
        {
            UpdatePlanets();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            UpdatePlanets();

            // Snaps to the offset recorded in Initialize for the nearest planet found just above.
            contentContainer.DOAnchorPosX(planetViews[nearestPlanet].CorrespondingContainerPosition, 0.25f).SetEase(Ease.OutBack);

            if (OnDragEnd != null) OnDragEnd(nearestPlanet);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Stops any running snap tween, so it does not move the container against the drag.
            contentContainer.DOKill();
            if (OnDragBegin != null) OnDragBegin();
        }

        private void UpdatePlanets()
        {
            Planet newNearestPlanet = null;
            float nearestDistance = float.MaxValue;

            foreach (var planetView in planetViews)
            {
                // Distance in container units between this view's centring offset and the current
                // container position.
                float distance = Mathf.Abs(planetView.Value.CorrespondingContainerPosition - contentContainer.anchoredPosition.x);

                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    newNearestPlanet = planetView.Key;
                }

                // Lerp clamps its factor to 0..1. A distance of 0 gives maxPlanetScale and one of
                // planetSpacing or more gives minPlanetScale. With defaults, 775 at spacing 1550
                // gives 0.925.
                planetView.Value.transform.localScale = Vector3.Lerp(maxPlanetScale, minPlanetScale, distance / planetSpacing);
            }
            if (newNearestPlanet != nearestPlanet)
            {
                Planet oldNearestPlanet = nearestPlanet;
                nearestPlanet = newNearestPlanet;

                // The first assignment is not reported, because the old nearest planet is still
                // null.
                if (OnPlanetChanged != null && oldNearestPlanet != null) OnPlanetChanged(nearestPlanet);
            }
        }
    }
}
