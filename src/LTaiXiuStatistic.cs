/*
 * Draws four charts of recent Tai Xiu results from a list ordered newest first. Chart 1 groups
 * totals into columns by side, chart 2 lays them on a snaking 20 by 5 grid, chart 3 plots each
 * total as a linked point, and chart 4 plots the three dice as three linked lines. Init walks the
 * list once through the four AddDot methods, which keep their column and row positions in fields
 * between calls, and UpdateResult adds a newer result by rebuilding chart 1 and re-filling the
 * dots that already exist in the other three. ShowLayer must run before Init to create the dot
 * lists, and HideLayer destroys every dot.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LTaiXiuStatistic : UILayer
{
	public Text txtLastResult;
	public Text[] txtTais;
	public Text[] txtXius;

	public Toggle[] toggleDices;

	public GameObject sttContent1;
	public GameObject sttContent2;
	public GameObject sttContent3;
    public GameObject sttContent4;

	public GameObject gTitle1;
	public GameObject gTitle2;

	public GameObject gBtNext;
	public GameObject gBtBack;

	public GameObject sttAll1;
	public GameObject sttAll2;

	public GameObject gDotPrefab;
	public Vector2 vDot1;
	public Vector2 vDot2;
	public Vector2 vDot3;
    public Vector2 vDot4;

	public Sprite[] sprDots;
    public Sprite[] sprDices;
    public Color[] lineColor;

	public List<UITXStatisticDot> uiDotStt1;
	public List<UITXStatisticDot> uiDotStt2;
	public List<UITXStatisticDot> uiDotStt3;
    public List<UITXStatisticDot> uiDotStt4_1;
    public List<UITXStatisticDot> uiDotStt4_2;
    public List<UITXStatisticDot> uiDotStt4_3;

	/// <summary>
	/// Slot 0 counts the dots drawn in chart 1 and slot 1 those in chart 2; totals above 10 go to
	/// tais and the rest to xius.
	/// </summary>
	int[] tais = new int[2];
	int[] xius = new int[2];
	List<ESTaiXiuWebStatisticItem> histories;

	/// <summary>
	/// Walk state for chart 1; totalPointStt1 keeps the totals seen so far, oldest first, until
	/// they are drawn.
	/// </summary>
	int lastPointStt1;
	int lastColStt1;
	int lastRowStt1;
	List<int> totalPointStt1;

	int lastColStt2;
	int lastRowStt2;

	int lastColStt3;
	Transform lastTranStt3;

    int lastColStt4;
    Transform lastTranStt4Num1;
    Transform lastTranStt4Num2;
    Transform lastTranStt4Num3;

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();

		// Fresh lists here are what the AddDot methods and UpdateResult later fill and read.
		uiDotStt1 = new List<UITXStatisticDot>();
		uiDotStt2 = new List<UITXStatisticDot>();
		uiDotStt3 = new List<UITXStatisticDot>();
        uiDotStt4_1 = new List<UITXStatisticDot>();
        uiDotStt4_2 = new List<UITXStatisticDot>();
        uiDotStt4_3 = new List<UITXStatisticDot>();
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

		// Dots are destroyed and the lists cleared, so the next Init starts from empty charts.
		uiDotStt1.ForEach(a => { Destroy(a.gameObject); });
		uiDotStt2.ForEach(a => { Destroy(a.gameObject); });
		uiDotStt3.ForEach(a => { Destroy(a.gameObject); });
        uiDotStt4_1.ForEach(a => { Destroy(a.gameObject); });
        uiDotStt4_2.ForEach(a => { Destroy(a.gameObject); });
        uiDotStt4_3.ForEach(a => { Destroy(a.gameObject); });

        uiDotStt1.Clear();
		uiDotStt2.Clear();
		uiDotStt3.Clear();
        uiDotStt4_1.Clear();
        uiDotStt4_2.Clear();
        uiDotStt4_3.Clear();
    }

	#region ButtonClickListener
	public void ButtonNextClickListener()
	{
		// Next is hidden at once and Back is shown only when the slide ends, so neither button
		// shows while the panels move.
		gBtNext.SetActive(false);
		LeanTween.moveLocalX(sttAll1, -1000, 0.3f);
		LeanTween.moveLocalX(sttAll2, 0, 0.3f).setOnComplete(() =>
		{
			gTitle1.SetActive(false);
			gTitle2.SetActive(true);
			gBtBack.SetActive(true);
		});
	}

	public void ButtonBackClickListener()
	{
		gBtBack.SetActive(false);
		LeanTween.moveLocalX(sttAll2, 1000, 0.3f);
		LeanTween.moveLocalX(sttAll1, 0, 0.3f).setOnComplete(() =>
		{
			gTitle1.SetActive(true);
			gTitle2.SetActive(false);
			gBtNext.SetActive(true);
		});
	}

    public void ToggleDicesChange(int index)
    {
        // Index 0, 1 and 2 map to the first, second and third dice lines; any other index changes
        // nothing.
        bool isShow = toggleDices[index].isOn;

        if (index == 0)
        {
            uiDotStt4_1.ForEach(a => { a.gameObject.SetActive(isShow); });
        }
        else if (index == 1)
        {
            uiDotStt4_2.ForEach(a => { a.gameObject.SetActive(isShow); });
        }
        else if (index == 2)
        {
            uiDotStt4_3.ForEach(a => { a.gameObject.SetActive(isShow); });
        }
        
    }
	#endregion

	public void Init(List<ESTaiXiuWebStatisticItem> histories)
	{
		this.histories = histories;

		// histories[0] is the newest result, so the list must not be empty.
		txtLastResult.text = histories[0].ToString();

		#region Init Datas
		lastPointStt1 = -1;
		lastColStt1 = -1;
		lastRowStt1 = 0;
		totalPointStt1 = new List<int>();

		lastColStt2 = 0;
		lastRowStt2 = 0;

		lastColStt3 = 0;
		lastTranStt3 = null;

        lastColStt4 = 0;
        lastTranStt4Num1 = null;
        lastTranStt4Num2 = null;
        lastTranStt4Num3 = null;

		tais = new int[2];
		xius = new int[2];
		#endregion

		for (int i = 0; i < histories.Count; i++)
		{
            int total = histories[i].GetTotal();

			AddDot1(total, i);
			AddDot2(total, i);
			AddDot3(total, i);
            AddDot4(histories[i].DiceNumber1, histories[i].DiceNumber2, histories[i].DiceNumber3);
		}

		txtTais[0].text = ": " + tais[0];
		txtXius[0].text = xius[0] + " :";

		txtTais[1].text = ": " + tais[1];
		txtXius[1].text = xius[1] + " :";
	}

	public void UpdateResult(ESTaiXiuWebStatisticItem item)
	{
		// The new result goes to the front, keeping the list newest first.
		histories.Insert(0, item);
		tais = new int[2];
		xius = new int[2];

		txtLastResult.text = histories[0].ToString();

		#region Cal AddDot1
		lastPointStt1 = -1;
		lastColStt1 = -1;
		lastRowStt1 = 0;
		totalPointStt1 = new List<int>();

		// Chart 1 is rebuilt from nothing, because a new result at the front can change how every
		// column groups.
		uiDotStt1.ForEach(a => { Destroy(a.gameObject); });
		uiDotStt1.Clear();

		for (int i = 0; i < histories.Count; i++)
		{
			AddDot1(histories[i].GetTotal(), i);

			// AddDot1 returns at once after drawing, so stopping here only saves the remaining
			// iterations.
			if (lastColStt1 > 22) break;
		}
		#endregion

		#region cal AddDot2
		// Chart 2 keeps its dots: slot i now shows histories[i], so each result moves one slot
		// along and the oldest shown one drops off, while the number of dots stays as Init made
		// it.
		for (int i = 0; i < uiDotStt2.Count; i++)
		{
			int total = histories[i].GetTotal();
			uiDotStt2[i].Init(total, false, GetDotSprite(total));

			if (total > 10)
			{
				tais[1]++;
			}
			else
			{
				xius[1]++;
			}
		}
		#endregion

		txtTais[0].text = ": " + tais[0];
		txtXius[0].text = xius[0] + " :";

		txtTais[1].text = ": " + tais[1];
		txtXius[1].text = xius[1] + " :";

		#region Cal AddDot3
		lastTranStt3 = null;
		// Only y changes; each dot keeps its x column. Slot 0 gets no previous transform and each
		// later slot links to the dot before it, as in Init.
		for (int i = 0; i < uiDotStt3.Count; i++)
		{
			UITXStatisticDot dot = uiDotStt3[i];
			int total = histories[i].GetTotal();
			float y = vDot3.y * total;

			dot.transform.localPosition = new Vector3(dot.transform.localPosition.x, y, 0);
			dot.Init(total, true, GetDotSprite(total), lastTranStt3);
			lastTranStt3 = dot.transform;
		}
		#endregion

        #region Cal AddDot4
        lastTranStt4Num1 = null;
        lastTranStt4Num2 = null;
        lastTranStt4Num3 = null;

        // The three dice lists have equal length because AddDot4 always adds to all three
        // together.
        for (int i = 0; i < uiDotStt4_1.Count; i++)
		{
            UITXStatisticDot dot1 = uiDotStt4_1[i];
            UITXStatisticDot dot2 = uiDotStt4_2[i];
            UITXStatisticDot dot3 = uiDotStt4_3[i];
            ESTaiXiuWebStatisticItem history = histories[i];

			float y = vDot4.y * history.DiceNumber1;
            dot1.transform.localPosition = new Vector3(dot1.transform.localPosition.x, y, 0);
            dot1.InitDice(history.DiceNumber1, lineColor[0], sprDices[0], lastTranStt4Num1);

			y = vDot4.y * history.DiceNumber2;
            dot2.transform.localPosition = new Vector3(dot2.transform.localPosition.x, y, 0);
            dot2.InitDice(history.DiceNumber2, lineColor[1], sprDices[1], lastTranStt4Num2);

			y = vDot4.y * history.DiceNumber3;
            dot3.transform.localPosition = new Vector3(dot3.transform.localPosition.x, y, 0);
            dot3.InitDice(history.DiceNumber3, lineColor[2], sprDices[2], lastTranStt4Num3);

            lastTranStt4Num1 = dot1.transform;
            lastTranStt4Num2 = dot2.transform;
            lastTranStt4Num3 = dot3.transform;
		}
        #endregion
    }

    private void AddDot1(int number, int index)
	{
		// Chart 1 holds columns 0 to 22; once the walk has passed that, later totals are ignored.
		if (lastColStt1 > 22) return;

		// A new column starts on the first total or when the side flips across 10; otherwise the
		// dot goes one row down, wrapping after row 5. For example totals 12, 14, 8 give column 0
		// rows 0 and 1, then column 1 row 0.
		if (lastPointStt1 < 0 || (lastPointStt1 > 10 && number <= 10) || (lastPointStt1 <= 10 && number > 10))
		{
			lastColStt1++;
			lastRowStt1 = 0;
		}
		else
		{
			lastRowStt1++;

			if (lastRowStt1 > 5)
			{
				lastColStt1++;
				lastRowStt1 = 0;
			}
		}

		// Overflow triggers the actual drawing: the stored totals, oldest first, are laid out
		// again by the same column rule, and the total that caused the overflow is not drawn. Dots
		// are made only on this path, and tais[0] and xius[0] are counted here.
		if (lastColStt1 > 22)
		{
			int indexCol = -1;
			int indexRow = 0;
			int lastPoint = -1;
			UITXStatisticDot lastDot = null;

			#region Draw Dots1
			for (int j = 0; j < totalPointStt1.Count; j++)
			{
				int point = totalPointStt1[j];

				if (lastPoint < 0 || (lastPoint > 10 && point <= 10) || (lastPoint <= 10 && point > 10))
				{
					indexCol++;
					indexRow = 0;
				}
				else
				{
					indexRow++;

					if (indexRow > 5)
					{
						indexCol++;
						indexRow = 0;
					}
				}

				UITXStatisticDot dot = CreateDot(sttContent1.transform);
				lastDot = dot;
				dot.Init(point, true, GetDotSprite(point));

				float x = vDot1.x * indexCol;
				float y = -(vDot1.y * indexRow);
				dot.transform.localPosition = new Vector3(x, y, 0);
				dot.gameObject.SetActive(true);

				if (point > 10)
				{
					tais[0]++;
				}
				else
				{
					xius[0]++;
				}

				uiDotStt1.Add(dot);
				lastPoint = point;
			}
			#endregion

			// The last dot drawn holds the newest stored total and is the one animated.
			if (lastDot != null)
			{
				lastDot.AddAnimation();
			}
		}
		else
		{
			// Inserting at index 0 turns the newest-first walk into an oldest-first list for
			// drawing.
			lastPointStt1 = number;
			totalPointStt1.Insert(0, number);
		}
	}

	private void AddDot2(int number, int index)
	{
		// The grid is 20 columns by 5 rows, at most 100 dots. Even rows run from x = 0 leftward
		// and odd rows run back, so with vDot2.x = 30, column 3 sits at x = -90 on row 0 and at x
		// = -570 + 90 = -480 on row 1.
		if (lastColStt2 > 19)
		{
			lastRowStt2++;
			lastColStt2 = 0;
		}

		if (lastRowStt2 > 4)
		{
			return;
		}

		UITXStatisticDot dot = CreateDot(sttContent2.transform);
		dot.Init(number, false, GetDotSprite(number));

		float x = 0.0f;
		float y = -(vDot2.y * lastRowStt2);

		if ((lastRowStt2 % 2) == 0)
		{
			x = -(vDot2.x * lastColStt2);
		}
		else
		{
			x = -(vDot2.x * 19) + (vDot2.x * lastColStt2);
		}

		dot.transform.localPosition = new Vector3(x, y, 0);
		dot.gameObject.SetActive(true);

		// Index 0 is the newest result, so only its dot is animated.
		if (index == 0)
		{
			dot.AddAnimation();
		}

		lastColStt2++;

		if (number > 10)
		{
			tais[1]++;
		}
		else
		{
			xius[1]++;
		}
		uiDotStt2.Add(dot);
	}

	private void AddDot3(int number, int index)
	{
		// Up to 24 points, one per result: x moves left by vDot3.x per older result and y grows
		// with the total, so a total of 12 with vDot3.y = 10 sits at y = 120.
		if (lastColStt3 > 23) return;

		UITXStatisticDot dot = CreateDot(sttContent3.transform);

		float x = -(vDot3.x * lastColStt3);
		float y = vDot3.y * number;

		dot.transform.localPosition = new Vector3(x, y, 0);
		// The previous dot's transform is passed so each point is tied to the newer one before it;
		// the newest gets null.
		dot.Init(number, true, GetDotSprite(number), lastTranStt3);
		dot.gameObject.SetActive(true);

		if (index == 0)
		{
			dot.AddAnimation();
		}

		lastTranStt3 = dot.transform;
		lastColStt3++;
		uiDotStt3.Add(dot);
	}

    private void AddDot4(int number1, int number2, int number3)
    {
        // Each column gets three dots at the same x, one per dice value, using lineColor and
        // sprDices entries 0 to 2 in the same order as the toggles.
        if (lastColStt4 > 23) return;

        UITXStatisticDot dot1 = CreateDot(sttContent4.transform);
        UITXStatisticDot dot2 = CreateDot(sttContent4.transform);
        UITXStatisticDot dot3 = CreateDot(sttContent4.transform);

        float x = -(vDot4.x * lastColStt4);
        float y = vDot4.y * number1;

        dot1.transform.localPosition = new Vector3(x, y, 0);
        dot1.InitDice(number1, lineColor[0], sprDices[0], lastTranStt4Num1);
        dot1.gameObject.SetActive(true);

        y = vDot4.y * number2;
        dot2.transform.localPosition = new Vector3(x, y, 0);
        dot2.InitDice(number2, lineColor[1], sprDices[1], lastTranStt4Num2);
        dot2.gameObject.SetActive(true);

        y = vDot4.y * number3;
        dot3.transform.localPosition = new Vector3(x, y, 0);
        dot3.InitDice(number3, lineColor[2], sprDices[2], lastTranStt4Num3);
        dot3.gameObject.SetActive(true);

        lastTranStt4Num1 = dot1.transform;
        lastTranStt4Num2 = dot2.transform;
        lastTranStt4Num3 = dot3.transform;

        lastColStt4++;
        
        uiDotStt4_1.Add(dot1);
        uiDotStt4_2.Add(dot2);
        uiDotStt4_3.Add(dot3);
    }

	private UITXStatisticDot CreateDot(Transform transParent)
	{
		GameObject gObj = GameObject.Instantiate(gDotPrefab, transParent);
        // Moving the new dot to first sibling draws it behind the dots created before it.
        gObj.transform.SetAsFirstSibling();
		return gObj.GetComponent<UITXStatisticDot>();
	}

	private Sprite GetDotSprite(int total)
	{
		// Sprite 1 is used for totals above 10 and sprite 0 otherwise, the same split as the tai
		// and xiu counts.
		return sprDots[total > 10 ? 1 : 0];
	}
}
