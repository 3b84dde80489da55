using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chuyển trang cho danh sách nhiều trang (trang đánh số từ 1). Trang 1 đã được tải sẵn khi InitPage.
/// </summary>
public class XOPageController : MonoBehaviour
{
    public Text txtPage;
    public GameObject btPrev;
    public GameObject btNext;

    private int pageCount;
    private int currentPage;
    private Action<int> onSelectPage;

    public void InitPage(int pageCount, Action<int> onSelectPage)
    {
        this.pageCount = Mathf.Max(1, pageCount);
        this.onSelectPage = onSelectPage;
        currentPage = 1;
        LoadPage();
    }

    public void ButtonNextClickListener()
    {
        SelectPage(currentPage + 1);
    }

    public void ButtonPrevClickListener()
    {
        SelectPage(currentPage - 1);
    }

    public void ButtonFirstClickListener()
    {
        SelectPage(1);
    }

    public void ButtonLastClickListener()
    {
        SelectPage(pageCount);
    }

    private void SelectPage(int page)
    {
        if (page < 1 || page > pageCount || page == currentPage)
        {
            return;
        }
        currentPage = page;
        LoadPage();
        if (onSelectPage != null)
        {
            onSelectPage(page);
        }
    }

    private void LoadPage()
    {
        txtPage.text = currentPage + "/" + pageCount;
        btPrev.SetActive(currentPage > 1);
        btNext.SetActive(currentPage < pageCount);
    }
}
