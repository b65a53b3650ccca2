/*
 * In Awake, writes per-screen overrides into sibling components and the transform when the screen
 * is small or narrow, each behind its own inspector flag. An object flagged for big-screen removal
 * is deactivated with nothing else applied. Small-screen removal deactivates the object but still
 * applies the remaining overrides. Narrow-screen overrides run after the small-screen ones, so on
 * a screen that is both, the narrow scale and narrow grid size win.
 */
using System;
using UnityEngine;

namespace SmallScreensUI
{
    public class UIModifier : MonoBehaviour {

        public bool ModifyScale;
        /// <summary>
        /// Initialized from ApplicationWrapper's small-screen scale unless the inspector sets
        /// another value.
        /// </summary>
        public Vector3 Scale = ApplicationWrapper.SmallScreenScale;

        //boxCollider
        public bool ModifyBoxCollider;

        //position
        public bool ModifyPosition;
        /// <summary>
        /// Used as localPosition, so it is relative to the parent.
        /// </summary>
        public Vector3 Position;

        //Tween Position
        public bool ModifyTweenPosition;
        public Vector3 TweenPositionFrom;
        public Vector3 TweenPositionTo;

        //Tween Scale
        public bool ModifyTweenScale;
        public Vector3 TweenScaleFrom;
        public Vector3 TweenScaleTo;

        //UISprite
        public bool ModifyUISpriteDimensions;
        /// <summary>
        /// Cast to int on use, so fractions are dropped: 120.9 becomes 120.
        /// </summary>
        public Vector2 UISpriteDimensions;

        //Camera
        public bool ModifyFieldOfView;
        public float FieldOfView;

        //UIPanel
        public bool ModifyUIPanelSize;
        public Vector2 UIPanelSize;

        //CardsCollectionUI
        public bool ModifyCardsCollectionUI;
        public Vector2 CardsCollectionDim;

        public bool ModifyCellScale;
        /// <summary>
        /// Multiplies the collection's existing cell size; the default (1,1) leaves it unchanged.
        /// </summary>
        public Vector2 GridCellScale = Vector2.one;

        public bool DisableUIAnchor;

        public bool DisableOnSmallScreen;
        public bool DisableOnBigScreen;

        public bool NarrowModifyCardsCollectionUI;
        public Vector2 NarrowCardsCollectionDim;

        public bool NarrowModifyScale;
        public Vector3 NarrowScale;

        //preferable to use awake - apply UI modification also when the object is disabled -> ApplyScale, ApplyPosition ...
        public void Awake()
        {
            // The early return leaves every other override unapplied on big screens.
            if (!ApplicationWrapper.IsSmallScreen && DisableOnBigScreen)
            {
                gameObject.SetActive(false);
                return;
            }
            // No return here, so a hidden small-screen object still gets the rest of the overrides
            // for when it is re-enabled.
            if (ApplicationWrapper.IsSmallScreen && DisableOnSmallScreen)
            {
                gameObject.SetActive(false);
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyScale)
            {
                transform.localScale = Scale;
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyPosition)
            {
                transform.localPosition = Position;
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyTweenPosition)
            {
                // Missing components are skipped silently, so a flag on the wrong object does
                // nothing.
                TweenPosition tp = GetComponent<TweenPosition>();
                if (tp != null)
                {
                    tp.from = TweenPositionFrom;
                    tp.to = TweenPositionTo;
                }
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyTweenScale)
            {
                TweenScale ts = GetComponent<TweenScale>();
                if (ts != null)
                {
                    ts.from = TweenScaleFrom;
                    ts.to = TweenScaleTo;
                }
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyUISpriteDimensions)
            {
                UISprite sprite = GetComponent<UISprite>();
                if (sprite != null)
                {
                    sprite.width = (int) UISpriteDimensions.x;
                    sprite.height = (int) UISpriteDimensions.y;
                }
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyFieldOfView)
            {
                Camera cam = GetComponent<Camera>();
                if (cam != null)
                {
                    cam.fieldOfView = FieldOfView;
                }
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyUIPanelSize)
            {
                UIPanel panel = GetComponent<UIPanel>();
                if (panel != null)
                {
                    // Keeps the clip center and replaces only the width and height.
                    panel.baseClipRegion = new Vector4(panel.baseClipRegion.x, panel.baseClipRegion.y, UIPanelSize.x, UIPanelSize.y);
                }
            }
            if (ApplicationWrapper.IsSmallScreen && ModifyCardsCollectionUI)
            {
                CardsCollection2UI cards = GetComponent<CardsCollection2UI>();
                if (cards != null)
                {
                    cards.numCol = (int)CardsCollectionDim.x;
                    cards.numRow = (int)CardsCollectionDim.y;
                    // Each collection change is followed by Reposition so the layout uses the new
                    // values at once.
                    cards.Reposition();
                }
            }
            if (ApplicationWrapper.IsNarrowScreen && NarrowModifyCardsCollectionUI)
            {
                CardsCollection2UI cards = GetComponent<CardsCollection2UI>();
                if (cards != null)
                {
                    cards.numCol = (int)NarrowCardsCollectionDim.x;
                    cards.numRow = (int)NarrowCardsCollectionDim.y;
                    cards.Reposition();
                }
            }
            if (ApplicationWrapper.IsSmallScreen && DisableUIAnchor)
            {
                UIAnchor uiAnchor = GetComponent<UIAnchor>();
                if (uiAnchor != null)
                {
                    uiAnchor.enabled = false;
                }
            }
            if(ApplicationWrapper.IsSmallScreen && ModifyCellScale)
            {
                CardsCollection2UI cardsCollection = GetComponent<CardsCollection2UI>();
                if (cardsCollection != null)
                {
                    // Scales the current cell size rather than setting it, e.g. a cell of 200x300
                    // with scale (0.8, 0.9) becomes 160x270 and the level container scale becomes
                    // 0.8, the smaller factor.
                    cardsCollection.cellWidth *= GridCellScale.x;
                    cardsCollection.cellHeight *= GridCellScale.y;
                    cardsCollection.cardLevelContainerScale = Math.Min(GridCellScale.x, GridCellScale.y);
                    cardsCollection.Reposition();
                }
            }
            if (ApplicationWrapper.IsNarrowScreen && NarrowModifyScale)
            {
                transform.localScale = NarrowScale;
            }
        }
    }
}
