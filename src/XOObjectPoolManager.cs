using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool các bản sao của prefab: BorrowObject lấy một bản (tạo mới dưới parent khi hết), GiveBack trả
/// lại (tắt và đưa về parent).
/// </summary>
public class XOObjectPoolManager : MonoBehaviour
{
    public GameObject prefab;
    public Transform parent;

    private readonly List<GameObject> freeObjects = new List<GameObject>();
    private readonly List<GameObject> borrowedObjects = new List<GameObject>();

    private Transform Parent
    {
        get { return parent != null ? parent : transform; }
    }

    public GameObject BorrowObject()
    {
        GameObject go;
        if (freeObjects.Count > 0)
        {
            go = freeObjects[freeObjects.Count - 1];
            freeObjects.RemoveAt(freeObjects.Count - 1);
        }
        else
        {
            go = Instantiate(prefab, Parent);
        }
        go.transform.SetAsLastSibling();
        go.SetActive(true);
        borrowedObjects.Add(go);
        return go;
    }

    /// <summary>
    /// Prefab chưa gán hoặc không mang T thì lấy prefab mang tên lớp T trong Resources.
    /// </summary>
    public T BorrowObject<T>() where T : Component
    {
        if (prefab == null || prefab.GetComponent<T>() == null)
        {
            prefab = Resources.Load<GameObject>(typeof(T).Name);
        }
        return BorrowObject().GetComponent<T>();
    }

    public void GiveBackObject(GameObject go)
    {
        if (!borrowedObjects.Remove(go))
        {
            return;
        }
        go.SetActive(false);
        go.transform.SetParent(Parent, false);
        freeObjects.Add(go);
    }

    public void GiveBackAll()
    {
        List<GameObject> objects = new List<GameObject>(borrowedObjects);
        foreach (GameObject go in objects)
        {
            if (go != null)
            {
                GiveBackObject(go);
            }
        }
        borrowedObjects.Clear();
    }
}
