/*
 * Runs a slot machine made of reel columns and selectable paylines. Callers pass result ids in one
 * of three layouts. Each layout is regrouped into a per-column dictionary and handed to
 * MachineRunning, which starts the columns one at a time after delayNextColumn and clears
 * isRunning once the last-started column's animator is idle again. isRunning blocks any new spin
 * until then, and ClearUI resets it. Line selection keeps idLineSelecteds in step with each line's
 * highlight and calls CallBackLineSelect after each change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class XOSlotMachine : MonoBehaviour
{
    public List<XOSlotMachineColumn> columns;
    [Space(10)]
    public List<Sprite> sprIcons;
    public List<Sprite> sprIconBlurs;
    public List<RuntimeAnimatorController> itemAnimators;
    [Space(10)]
    public List<XOSlotMachineLineWin> lineWins;
    /// <summary>
    /// Each column copies speed into its animator on StartRun and StopRun. MachineRunning
    /// overwrites it with speedNew at the start of every spin, so a value set here lasts only until
    /// the next spin.
    /// </summary>
    [Space(10)]
    public float speed = 1f;

    /// <summary>
    /// When set, the column start order is shuffled on every spin and stepLineRuns is ignored.
    /// </summary>
    public bool allowRandomIndex;

    [HideInInspector]
    public List<int> idLineSelecteds = new List<int>();

    public int configCol;
    public int configRow;
    public float delayNextColumn;
    public float delayToWaitEnd;
    public bool isRunning;
    public bool allowSelectLineInMachine;
    /// <summary>
    /// This fixed start order is used only when random order is off and the list holds exactly
    /// configCol entries.
    /// </summary>
    public List<int> stepLineRuns;
    private float speedNew = 1f;

    public System.Action CallBackLineSelect;

    public void Start(){
        columns.ForEach(a=> {
            a.FirstRandomItem();
        });
    }

    [ContextMenu("TEST")]
    public void StartTest() {
        List<int> ids = new List<int>();
        // One random icon index is made per item across all columns, taking the item count of
        // columns[0] as every column's count.
        for (int i = 0; i < columns.Count * columns[0].items.Count; i ++) {
            ids.Add(Random.Range(0, sprIcons.Count));
        }

        StartMachineLeftToRight(ids);
    }

    public void StartMachineLeftToRight(List<int> ids) {
        if (isRunning) return;

        isRunning = true;
        Dictionary<int, List<int>> colIds = new Dictionary<int, List<int>>();
        for (int i = 0; i < ids.Count; i++) {
            // Ids are read row by row. With configCol 3, position 4 goes to column 1 (4 % 3) as
            // that column's second entry.
            int currentColumn = i % configCol;
            if (!colIds.ContainsKey(currentColumn)) colIds.Add(currentColumn, new List<int>());
            colIds[currentColumn].Add(ids[i]);
        }

        StartCoroutine(MachineRunning(colIds));
    }

    public void StartMachineUpToDown(List<int> ids) {
        if (isRunning) return;

        isRunning = true;
        Dictionary<int, List<int>> colIds = new Dictionary<int, List<int>>();
        for (int i = 0; i < ids.Count; i++) {
            // Consecutive ids fill one column before the next. With configRow 3, position 4 goes
            // to column 1 (4 / 3) as its second entry.
            int currentColumn = i / configRow;
            if (!colIds.ContainsKey(currentColumn)) colIds.Add(currentColumn, new List<int>());
            colIds[currentColumn].Add(ids[i]);
        }

        StartCoroutine(MachineRunning(colIds));
    }

    public void StartMachine(List<int[]> slots) {
        if (isRunning) return;

        isRunning = true;
        Dictionary<int, List<int>> colIds = new Dictionary<int, List<int>>();
        for (int i = 0; i < slots.Count; i++) {
            // Each array is one column's results, keyed by its position in the list.
            colIds.Add(i, slots[i].ToList());
        }

        StartCoroutine(MachineRunning(colIds));
    }

    public void SetSpeed(float speed) {
        // This is staged only; it takes effect when the next spin begins, not during the current
        // one.
        this.speedNew = speed;
    }

    IEnumerator MachineRunning(Dictionary<int, List<int>> colIds) {
        List<int> indexs = new List<int>();
        for(int i = 0; i < configCol; i++) indexs.Add(i);
        // The order is a list of column indexes, shuffled by Common.Shuffle when allowed.
        if (allowRandomIndex) Common.Shuffle(indexs);
        else if (stepLineRuns.Count == configCol) indexs = stepLineRuns;
        this.speed = this.speedNew;
        foreach (int index in indexs) {
            yield return new WaitForSeconds(delayNextColumn);
            // isRunning is checked after every delay, so if it is cleared mid-sequence, the
            // columns not yet started stay still.
            if (isRunning) {
                // colIds must hold an entry for every column index in the start order.
                columns[index].StartRun(colIds[index]);
            } else {
                break;
            }
        }
        if (isRunning) {
            // Wait for machine stoped
            yield return new WaitForSeconds(0.5f);
            // This is the last column in start order, which is not necessarily the rightmost one.
            XOSlotMachineColumn col = columns[indexs.Last()];
            if (col == null) {
                yield return new WaitForSeconds(delayToWaitEnd);
            } else {
                // animStateIdle serves both as the trigger name in the column and as the animator
                // state name checked here.
                yield return new WaitUntil(() => col.anim.GetCurrentAnimatorStateInfo(0).IsName(col.animStateIdle));
            }
            isRunning = false;
        }
    }

    public void InitLineSelected(List<int> idLines) {
        // The caller's list is kept by reference, so later selection changes also edit that list.
        this.idLineSelecteds = idLines;

        // Lines get a reference to the machine only here. Without allowSelectLineInMachine, that
        // reference stays null and clicks on a line do nothing.
        if (allowSelectLineInMachine) {
            foreach (var line in lineWins) {
                line.Init(this, idLineSelecteds.Contains(line.id));
            }
        }

        if(this.CallBackLineSelect != null) this.CallBackLineSelect();
    }

    public void SelectLine(XOSlotMachineLineWin xoLine) {
        if (allowSelectLineInMachine) {
            // The toggle follows the line's own isSelected flag, not membership in
            // idLineSelecteds.
            if (xoLine.isSelected) {
                idLineSelecteds.Remove(xoLine.id);
                xoLine.SetLineSelect(false);
            } else {
                idLineSelecteds.Add(xoLine.id);
                xoLine.SetLineSelect(true);
            }

            if(this.CallBackLineSelect != null) this.CallBackLineSelect();
        }
    }

    public void SelectLine(int id) {
        // With no lineWins, nothing is toggled and the callback isn't called.
        if (lineWins == null) {
            return;
        }
        // This toggle follows membership in the list. With allowSelectLineInMachine set, lineWins
        // must contain a line with this id.
        if (idLineSelecteds.Contains(id)) {
            idLineSelecteds.Remove(id);
            if (allowSelectLineInMachine) {
                XOSlotMachineLineWin lineWin = lineWins.FirstOrDefault(a => a.id == id);
                lineWin.SetLineSelect(false);
            }
        } else {
            idLineSelecteds.Add(id);
            if (allowSelectLineInMachine) {
                XOSlotMachineLineWin lineWin = lineWins.FirstOrDefault(a => a.id == id);
                lineWin.SetLineSelect(true);
            }
        }

        if (this.CallBackLineSelect != null) this.CallBackLineSelect();
    }

    /// <summary>
    /// Lines in lineIds are shown and all others hidden. A time of zero or less shows them with
    /// no auto-hide.
    /// </summary>
    public void ShowLineSelected(List<int> lineIds, float time) {
        if (lineWins != null) {
            foreach (var line in lineWins) {
                if (lineIds.Contains(line.id)) {
                    line.ShowLine(time);
                }
                else {
                    line.Hide();
                }
            }
        }
    }

    public void HideLineWin() {
        if (lineWins != null) {
            lineWins.ForEach(a=> {
                a.Hide();
            });
        }
    }

    public void ShowLineAndItemWin(List<int> lineIds, List<int> itemWins) {
        // The lines stay visible until HideLineWin or ClearUI.
        ShowLineSelected(lineIds, -1f);
        columns.ForEach(a => {
            // Every column gets the full list and matches it against each item's index.
            a.ShowItemWin(itemWins);
        });
    }

    public void HideItemWin() {
        columns.ForEach(a=> {
            a.HideItemWin();
        });
    }

    public void HideItemWin(List<int> itemIds) {
        columns.ForEach(a => {
            a.HideItemWin(itemIds);
        });
    }

    public void EnableLineWinTrigger() {
        if (lineWins != null) {
            lineWins.ForEach(a=> {
                // Clearing disableTrigger lets hover and click on every line act again.
                a.disableTrigger = false;
            });
        }
    }

    public void DisableLineWinTrigger() {
        if (lineWins != null) {
            lineWins.ForEach(a=> {
                a.disableTrigger = true;
            });
        }
    }

    /// <summary>
    /// Resets speed to 1 but leaves speedNew as it is, so the next spin still uses the last
    /// SetSpeed value. The running spin stops with its columns, so it can't go on into the next.
    /// </summary>
    public void ClearUI() {
        StopAllCoroutines();
        isRunning = false;
        speed = 1f;
        HideLineWin();
        HideItemWin();
        EnableLineWinTrigger();
        foreach (var col in columns) {
            // StopRun reads speed, which was just reset to 1, so the columns return to idle at
            // normal speed.
            col.StopRun();
            col.ClearUI();
        }
    }

    public Sprite GetIconByIndex(int index) {
        return sprIcons[index];
    }

    public Sprite GetRandomIcon() {
        return sprIcons[Random.Range(0, sprIcons.Count)];
    }

    public Sprite GetIconBlurByIndex(int index) {
        return sprIconBlurs[index];
    }

    public Sprite GetRandomIconBlur() {
        return sprIconBlurs[Random.Range(0, sprIconBlurs.Count)];
    }

    public RuntimeAnimatorController GetAnimatorByIndex(int index) {
        // An index past the end or a missing list gives null instead of throwing, unlike the
        // sprite getters above.
        if (itemAnimators != null && index < itemAnimators.Count) {
            return itemAnimators[index];
        }
        else {
            return null;
        }
    }

    public XOSlotMachineItem GetItemByIndex(int index) {
        foreach (var col in columns) {
            // Item indexes are searched across all columns, and the first match wins.
            XOSlotMachineItem item = col.items.FirstOrDefault(a => a.index == index);
            if (item != null) {
                return item;
            }
        }
        return null;
    }
}
