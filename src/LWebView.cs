/*
 * Shows web content inside a UILayer through an embedded UniWebView, as a URL page that can be
 * rotated, a slot game URL with two modes, or an HTML string. The static Show methods open the
 * layer and call the matching Init method only when Common.GetSystemVersion() is at least 21.0;
 * otherwise they fall back to Application.OpenURL or a popup. Both URL paths clear cookies, then
 * set the language, gameToken and "ot=1" cookies before loading. Closing the view sets webView to
 * null and closes the layer.
 */
using UnityEngine;
using UnityEngine.UI;

public class LWebView : UILayer
{
	[Space(20)]
	public UniWebView webView;

	public Text txtTitle;

	public GameObject gLoading;

	public RectTransform tranContain;

	public RectTransform tranBackground;

	public GameObject gButtonChoiThat;

	public GameObject gButtonChoiThu;

	private bool isGameFree;

	private string urlSlotGame;

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer();
	}

	public override void EnableLayer()
	{
		base.EnableLayer();
	}

	public override void DisableLayer()
	{
		base.DisableLayer();
	}

	public override void HideLayer()
	{
		base.HideLayer();
		// Clearing cookies here drops the gameToken cookie set by Init or InitGameSlot once the
		// layer is hidden.
		txtTitle.text = string.Empty;
		UniWebView.ClearCookies();
	}

	public override void BeforeHideLayer()
	{
		base.BeforeHideLayer();
		if (webView != null)
		{
			webView.Hide(true, UniWebViewTransitionEdge.None, 0.4f, null);
		}
	}

	public void ButtonChangeGameClickListener(bool isFree)
	{
		// Clicks are ignored while gLoading is active. OpenGameSlot turns it on and the
		// page-finished handler turns it off, so a new mode cannot load over an unfinished one.
		if (!gLoading.activeSelf)
		{
			isGameFree = isFree;
			OpenGameSlot();
		}
	}

	public void Init(string url, string title, bool isRotate)
	{
		txtTitle.text = title;
		if (isRotate)
		{
			tranBackground.localEulerAngles = new Vector3(0f, 0f, 90f);
			tranBackground.anchorMin = new Vector2(0.5f, 0.5f);
			tranBackground.anchorMax = new Vector2(0.5f, 0.5f);
			tranBackground.pivot = new Vector2(0.5f, 0.5f);
			// The background is turned 90° about its centre and given the container's size with
			// width and height swapped, so a 1920×1080 container yields 1080×1920 and the rotated
			// background covers it.
			tranBackground.sizeDelta = new Vector2(tranContain.sizeDelta.y, tranContain.sizeDelta.x);
		}
		UniWebView.ClearCookies();
		UniWebView.SetCookie(url, "selectedLanguage=vi-VN");
		UniWebView.SetCookie(url, "s=" + Database.Instance.UserInfo().gameToken);
		UniWebView.SetCookie(url, "ot=1");
		webView.SetZoomEnabled(true);
		if (isRotate)
		{
			// With no reference RectTransform, the view uses this explicit pixel Frame instead of
			// following a UI element.
			webView.ReferenceRectTransform = null;
			webView.Frame = new Rect(-60f, 0f, Screen.width - 58, Screen.height);
		}
		webView.Load(url);
		webView.Show();
		webView.OnPageFinished += delegate(UniWebView view, int statusCode, string pageUrl)
		{
			gLoading.SetActive(false);
			if (isRotate)
			{
				// Rotates the page body by -90°, opposite to the +90° applied to the background.
				webView.EvaluateJavaScript("document.body.setAttribute(\"style\",\"-webkit-transform: rotate(-90deg);\");", null);
			}
		};
		webView.OnShouldClose += delegate
		{
			// Clearing webView first lets BeforeHideLayer's null check skip Hide on the closed
			// view, and returning true lets the view close.
			webView = null;
			Close();
			return true;
		};
	}

	public void InitGameSlot(string url, string titleGame, bool isFree)
	{
		txtTitle.text = titleGame;
		isGameFree = isFree;
		urlSlotGame = url;
		UniWebView.ClearCookies();
		UniWebView.SetCookie(url, "selectedLanguage=vi-VN");
		UniWebView.SetCookie(url, "s=" + Database.Instance.UserInfo().gameToken);
		UniWebView.SetCookie(url, "ot=1");
		webView.OnPageFinished += delegate
		{
			gLoading.SetActive(false);
		};
		webView.SetZoomEnabled(true);
		webView.OnShouldClose += delegate
		{
			webView = null;
			Close();
			return true;
		};
		OpenGameSlot();
	}

	public void OpenGameSlot()
	{
		// gButtonChoiThat shows in free mode and gButtonChoiThu otherwise. The URL then gets "0"
		// appended in free mode and "1" in the other mode.
		gButtonChoiThat.SetActive(isGameFree);
		gButtonChoiThu.SetActive(!isGameFree);
		gLoading.SetActive(true);
		webView.Load(urlSlotGame + (!isGameFree ? "1" : "0"));
		webView.Show();
	}

	public void InitHtml(string html, string title)
	{
		txtTitle.text = title;
		gLoading.SetActive(true);
		webView.SetZoomEnabled(true);
		webView.LoadHTMLString(html, string.Empty, true);
		webView.Show();
		webView.OnPageFinished += delegate
		{
			gLoading.SetActive(false);
		};
	}

	public static void ShowGameSlot(string url, string title, bool isFree)
	{
		if (Common.GetSystemVersion() >= 21.0)
		{
			((LWebView)UILayerController.Instance.ShowLayer(UILayerKey.LWebView)).InitGameSlot(url, title, isFree);
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	public static void ShowWebView(string url, string title, bool isRotate)
	{
		if (Common.GetSystemVersion() >= 21.0)
		{
			((LWebView)UILayerController.Instance.ShowLayer(UILayerKey.LWebView)).Init(url, title, isRotate);
		}
		else
		{
			Application.OpenURL(url);
		}
	}

	public static void ShowHtml(string html, string title)
	{
		if (Common.GetSystemVersion() >= 21.0)
		{
			((LWebView)UILayerController.Instance.ShowLayer(UILayerKey.LWebView)).InitHtml(html, title);
		}
		else
		{
			LPopup.OpenPopup("THÔNG BÁO", "Phiên bản Android hiện tại không xem được hướng dẫn! Xin vui lòng vào trang chủ 'gamesite.example'!", true);
		}
	}
}
