using UnityEngine;

/// <summary>
/// Nút/tab bị ẩn khi cờ khóa tương ứng trong LockSetting của Database đang bật.
/// </summary>
public class XOControlButton : MonoBehaviour
{
    public enum LockType
    {
        LockAll,
        LockNap,
        LockDoi
    }

    public LockType lockType;

    public void CheckTab()
    {
        LockSetting lockSetting = Database.Instance.LockSetting();
        bool isLock = false;
        if (lockSetting != null)
        {
            switch (lockType)
            {
                case LockType.LockAll:
                    isLock = lockSetting.lock_all;
                    break;
                case LockType.LockNap:
                    isLock = lockSetting.lock_all || lockSetting.lock_nap;
                    break;
                case LockType.LockDoi:
                    isLock = lockSetting.lock_all || lockSetting.lock_doi;
                    break;
            }
        }
        gameObject.SetActive(!isLock);
    }
}
