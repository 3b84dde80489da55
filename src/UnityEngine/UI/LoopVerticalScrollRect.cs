/*
 * Specializes the looping scroll rect for vertical scrolling, so every size, dimension and vector
 * uses the y axis. UpdateItems compares the viewport bounds with the content bounds and adds or
 * removes at most one item at each end per call through the base class's item methods. An item's
 * size is the spacing plus either the grid cell height or the item's preferred layout height.
 * Awake checks that a GridLayoutGroup on the content uses a fixed column count.
 */
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Vertical Scroll Rect", 51)]
    [DisallowMultipleComponent]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
        protected override float GetSize(RectTransform item)
        {
            // Spacing is part of every item's size, so the result is the full distance one item
            // takes up: spacing 4 and preferred height 60 give 64.
            float size = contentSpacing;
            // When m_GridLayout is set, every item counts as one cell height and the item itself
            // is not measured.
            if (m_GridLayout != null)
            {
                size += m_GridLayout.cellSize.y;
            }
            else
            {
                size += LayoutUtility.GetPreferredHeight(item);
            }
            return size;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        /// <summary>
        /// This is the inverse of GetDimension: the scalar goes on y and x stays zero.
        /// </summary>
        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0, value);
        }

        protected override void Awake()
        {
            base.Awake();
            // This is set after base.Awake returns, so it is the value in place once Awake
            // finishes.
            directionSign = -1;
            var gridLayout = content.GetComponent<GridLayoutGroup>();
            if (gridLayout != null)
            {
                // Only FixedColumnCount is accepted; any other constraint is logged as an error,
                // but Awake still finishes.
                if (gridLayout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
                {
                    Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
                }
            }
        }

        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            // Unity's y grows upward, so min.y is the bottom edge. If the content's bottom is less
            // than 1 unit below the view's bottom, or above it, one more item is needed there.
            if (viewBounds.min.y < contentBounds.min.y + 1)
            {
                // add one item to bottom
                var newItemSize = NewItemAtEnd();
                if (newItemSize > 0)
                {
                    // The threshold grows to 110% of the largest item added so far. A threshold of
                    // 50 and a new item of 64 give 70.4, so a gap just past the threshold stays
                    // open after one such item is removed.
                    if (threshold < newItemSize)
                    {
                        threshold = newItemSize * 1.1f;
                    }
                    changed = true;
                }
            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                // remove one item from bottom
                var removeSize = DeleteItemAtEnd();
                if (removeSize > 0)
                {
                    changed = true;
                }
            }
            // The top checks don't depend on the bottom ones, so a single call can change both
            // ends.
            if (viewBounds.max.y > contentBounds.max.y - 1)
            {
                // add one item to top
                var newItemSize = NewItemAtStart();
                if (newItemSize > 0)
                {
                    if (threshold < newItemSize)
                    {
                        threshold = newItemSize * 1.1f;
                    }

                    changed = true;
                }
            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                // remove one item from top
                var removeSize = DeleteItemAtStart();
                if (removeSize > 0)
                {
                    changed = true;
                }
            }
            // A size of zero or less from the base calls counts as no change.
            return changed;
        }
    }
}
