using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Danh sách cuộn dùng lại các dòng. Mỗi dòng là một bản sao của prefab Resources "prefabName"
    /// đặt trong content; dòng idx nhận dữ liệu qua message "Load": chỉ số idx (Load(int)), phần tử
    /// list[idx] (Load(list)), hoặc object[] { list[idx], idx } (Load(list, true)).
    /// </summary>
    public abstract class LoopScrollRect : UIBehaviour
    {
        private const string MESSAGE_LOAD = "Load";

        public string prefabName;
        public RectTransform content;
        [HideInInspector]
        public int totalCount;

        /// <summary>
        /// Khoảng một dòng phải ra khỏi vùng nhìn thấy trước khi bị gỡ.
        /// </summary>
        protected float threshold = 100;
        protected float contentSpacing;
        protected int directionSign;
        protected GridLayoutGroup m_GridLayout;

        /// <summary>
        /// Dòng đầu (itemTypeStart) và sau dòng cuối (itemTypeEnd) đang có trong content.
        /// </summary>
        protected int itemTypeStart;
        protected int itemTypeEnd;

        private GameObject prefab;
        private Func<int, object> dataSource;
        private readonly Stack<Transform> pool = new Stack<Transform>();

        protected abstract float GetSize(RectTransform item);
        protected abstract float GetDimension(Vector2 vector);
        protected abstract Vector2 GetVector(float value);
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected override void Awake()
        {
            base.Awake();
            m_GridLayout = content.GetComponent<GridLayoutGroup>();
        }

        #region Load
        public void Load(int count)
        {
            dataSource = idx => idx;
            totalCount = count;
            RefillCells();
        }

        public void Load<T>(List<T> datas)
        {
            Load(datas, false);
        }

        /// <summary>
        /// withIndex: dòng nhận object[] { phần tử, chỉ số } thay vì chỉ phần tử.
        /// </summary>
        public void Load<T>(List<T> datas, bool withIndex)
        {
            if (withIndex)
            {
                dataSource = idx => new object[] { datas[idx], idx };
            }
            else
            {
                dataSource = idx => datas[idx];
            }
            totalCount = datas.Count;
            RefillCells();
        }
        #endregion

        /// <summary>
        /// Dựng lại mọi dòng từ dòng 0.
        /// </summary>
        public void RefillCells()
        {
            RemoveCells();
            // Dòng ẩn không nhận message, nên danh sách đang ẩn được dựng khi nó hiện lên.
            refillOnEnable = !gameObject.activeInHierarchy;
            while (!refillOnEnable && itemTypeEnd < totalCount)
            {
                NewItemAtEnd();
            }
        }

        private bool refillOnEnable;

        protected override void OnEnable()
        {
            base.OnEnable();
            if (refillOnEnable)
            {
                RefillCells();
            }
        }

        /// <summary>
        /// Gỡ mọi dòng và bỏ dữ liệu.
        /// </summary>
        public void ClearCells()
        {
            RemoveCells();
            totalCount = 0;
            dataSource = null;
        }

        /// <summary>
        /// Gỡ mọi dòng khỏi content (giữ dữ liệu để dựng lại).
        /// </summary>
        public void RemoveCells()
        {
            while (content.childCount > 0)
            {
                ReturnItem(content.GetChild(content.childCount - 1));
            }
            itemTypeStart = 0;
            itemTypeEnd = 0;
        }

        #region Items
        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0 || itemTypeStart > totalCount)
            {
                return 0;
            }
            itemTypeStart--;
            Transform item = CreateItem(itemTypeStart);
            item.SetAsFirstSibling();
            return GetItemSize(item);
        }

        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= totalCount)
            {
                return 0;
            }
            Transform item = CreateItem(itemTypeEnd);
            item.SetAsLastSibling();
            itemTypeEnd++;
            return GetItemSize(item);
        }

        protected float DeleteItemAtStart()
        {
            if (content.childCount == 0)
            {
                return 0;
            }
            Transform item = content.GetChild(0);
            float size = GetItemSize(item);
            ReturnItem(item);
            itemTypeStart++;
            return size;
        }

        protected float DeleteItemAtEnd()
        {
            if (content.childCount == 0)
            {
                return 0;
            }
            Transform item = content.GetChild(content.childCount - 1);
            float size = GetItemSize(item);
            ReturnItem(item);
            itemTypeEnd--;
            return size;
        }

        private float GetItemSize(Transform item)
        {
            RectTransform rect = item as RectTransform;
            return rect != null ? GetSize(rect) : 0;
        }

        private Transform CreateItem(int idx)
        {
            Transform item;
            if (pool.Count > 0)
            {
                item = pool.Pop();
                item.SetParent(content, false);
            }
            else
            {
                if (prefab == null)
                {
                    prefab = Resources.Load<GameObject>(prefabName);
                }
                item = Instantiate(prefab, content).transform;
            }
            item.gameObject.SetActive(true);
            item.gameObject.SendMessage(MESSAGE_LOAD, dataSource(idx));
            return item;
        }

        /// <summary>
        /// Dòng bị gỡ được tắt và đưa ra ngoài content để dùng lại.
        /// </summary>
        private void ReturnItem(Transform item)
        {
            item.gameObject.SetActive(false);
            item.SetParent(transform, false);
            pool.Push(item);
        }
        #endregion
    }
}
