/*
 * Shows one payline as a number text, a background image and line graphics. Hovering shows the
 * line and leaving hides it again, while a click is passed to the machine's SelectLine once Init
 * has linked the machine. disableTrigger blocks all three. When hidden, the background's alpha
 * shows whether the line is selected; while the line is shown, the alpha is always 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class XOSlotMachineLineWin : MonoBehaviour, IPointerClickHandler {
    public Text txtNum;
    public Color cNormal;
    public Color cSelect;
    public Image imgBack;
    public GameObject gLine;
    public GameObject gLineBlur;

    public int id;

    [HideInInspector]
    public bool disableTrigger;

    /// <summary>
    /// This is set only by Init; while it is null, clicks do nothing.
    /// </summary>
    [HideInInspector]
    XOSlotMachine xoSlotMachine;

    /// <summary>
    /// This is true from ShowLine until Hide, and OnPointerExit hides the line only while it is
    /// true.
    /// </summary>
    bool isEnter;
    public bool isSelected;

    public void OnPointerEnter() {
        if (disableTrigger) return;
        ShowLine(-1f);
    }

    public void OnPointerExit() {
        if (disableTrigger) return;
        if (isEnter) {
            Hide();
        }
    }

    public void OnPointerClick(PointerEventData pointerEventData) {
        if (disableTrigger) return;

        if (xoSlotMachine != null) {
            xoSlotMachine.SelectLine(this);
        }
    }

    public void Init(XOSlotMachine xoSlotMachine, bool isSelected) {
        this.xoSlotMachine = xoSlotMachine;
        SetLineSelect(isSelected);
    }

    public void SetLineSelect(bool isSelected) {
        this.isSelected = isSelected;
        if (imgBack != null) {
            // Only the alpha changes; the background keeps its tint.
            imgBack.color = new Color(imgBack.color.r, imgBack.color.g, imgBack.color.b, isSelected ? 1f : 0f);
        }
    }

    public void ShowLine(float autoHideTime) {
        isEnter = true;
        txtNum.color = cSelect;
        if (imgBack != null) {
            imgBack.color = new Color(imgBack.color.r, imgBack.color.g, imgBack.color.b, 1f);
        }
        gLine.SetActive(true);
        if (gLineBlur != null) {
            gLineBlur.SetActive(true);
        }
        if (autoHideTime > 0f) {
            // Timers from earlier calls keep running, so whichever expires first hides the line.
            StartCoroutine(WaitToHide(autoHideTime));
        }
    }

    IEnumerator WaitToHide(float time) {
        yield return new WaitForSeconds(time);
        Hide();
    }

    public void Hide() {
        isEnter = false;
        txtNum.color = cNormal;
        if (imgBack != null) {
            // The background goes back to the selection alpha, not a fixed value.
            imgBack.color = new Color(imgBack.color.r, imgBack.color.g, imgBack.color.b, isSelected ? 1f : 0f);
        }
        gLine.SetActive(false);
        if (gLineBlur != null) {
            gLineBlur.SetActive(false);
        }
    }
}
