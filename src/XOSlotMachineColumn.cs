/*
 * Drives one reel column, made of visible items, clone items and an Animator. StartRun stores the
 * column's result ids and fires the spin trigger. The OnChange methods then swap sprites while the
 * reel spins, and StopRun fires the idle trigger. The index-taking methods share one convention: a
 * negative index means all, an index below items.Count means a visible item, and any other index
 * maps to a clone by subtracting items.Count. Sprites and animators come from _machine by icon
 * index, and XOSlotMachineSlowDownConfig is the JSON shape read by OnSetAnimationSlowDown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class XOSlotMachineSlowDownConfig
{
    /// <summary>
    /// rate multiplies the animator's current speed, and time is the tween's duration in seconds.
    /// </summary>
    public float rate;
    public float time;
}

public class XOSlotMachineColumn : MonoBehaviour
{
    [Header("--------------------------------------------------")]
    [Space (40)]
    [Header("CONFIG")]
    public AudioClip _SoundStopLine;
    
    [Space(20)]
    public XOSlotMachine _machine;
    [Space(20)]
    public string animStateIdle;
    public string animStateSpin;

    [Space(10)]
    public Animator anim;
    public List<XOSlotMachineItem> items;
    public List<XOSlotMachineItem> itemClones;

    /// <summary>
    /// These are the result ids from StartRun. Entry i belongs to items[i], so the list needs at
    /// least items.Count entries before the real-icon methods run.
    /// </summary>
    private List<int> ids;

    public void FirstRandomItem() {
        for (int i = 0; i < items.Count; i++) {
            int randomIndex = UnityEngine.Random.Range(0, _machine.sprIcons.Count);
            items[i].SetItem(_machine.GetIconByIndex(randomIndex), _machine.GetAnimatorByIndex(randomIndex), randomIndex);
        }

        for (int i = 0; i < itemClones.Count; i++) {
            int randomIndex = UnityEngine.Random.Range(0, _machine.sprIcons.Count);
            // Clones get a sprite and an index but never an animator.
            itemClones[i].SetItem(_machine.GetIconByIndex(randomIndex), null, randomIndex);
        }
    }

    public void StartRun(List<int> ids) {
        this.ids = ids;
        // The speed is copied only once, so later changes to _machine.speed don't reach the
        // animator until the next StartRun or StopRun.
        anim.speed = _machine.speed;
        anim.enabled = true;
        anim.SetTrigger(animStateSpin);
    }

    public void StopRun() {
        anim.speed = _machine.speed;
        anim.enabled = true;
        anim.SetTrigger(animStateIdle);
        // A column that has run keeps its results and only loses the win highlight; one that never
        // ran gets random items.
        if (ids != null && ids.Count > 0) {
            items.ForEach(a=> {
                a.HideWin();
            });
        }
        else {
            FirstRandomItem();
        }

        for (int i = 0; i < itemClones.Count; i++) {
            int randomIndex = UnityEngine.Random.Range(0, _machine.sprIcons.Count);
            // Only the sprite changes here, so each clone's stored iconIndex keeps its old value.
            itemClones[i].SetIcon(_machine.GetIconByIndex(randomIndex));
        }
    }

    public void OnStartSpin() {
        items.ForEach(a=> {
            a.DisableAnim();
        });
    }

    public void OnSpinDone() {
        AudioController.Instance.PlayAudio(_SoundStopLine);
    }

    /// <summary>
    /// With 3 items and 2 clones, index 4 becomes clone 1 (4 - 3).
    /// </summary>
    public void OnChangeIconRandom(int index) {
        if (index < 0) {
            itemClones.ForEach(a=> {
                a.SetIcon(_machine.GetRandomIcon());
            });

            items.ForEach(a => {
               a.SetIcon(_machine.GetRandomIcon());
            });
        }
        else if (index < items.Count) {
            items[index].SetIcon(_machine.GetRandomIcon());
        }
        else {
            index -= items.Count;
            itemClones[index].SetIcon(_machine.GetRandomIcon());
        }
    }

    public void OnChangeRealIcon(int index) {
        if (index < 0) {
            itemClones.ForEach(a=> {
                // Clones go back to their stored icons, while the visible items take this column's
                // result ids, animators included.
                a.SetIcon(_machine.GetIconByIndex(a.iconIndex));
            });

            for (int i = 0; i < items.Count; i++) {
                items[i].SetItem(_machine.GetIconByIndex(ids[i]), _machine.GetAnimatorByIndex(ids[i]), ids[i]);
            }
        }
        else if (index < items.Count) {
            items[index].SetItem(_machine.GetIconByIndex(ids[index]), _machine.GetAnimatorByIndex(ids[index]), ids[index]);
        }
        else {
            index -= items.Count;
            // The clone gets a fresh random icon and index, not a result.
            int randomIndex = UnityEngine.Random.Range(0, _machine.sprIcons.Count);
            itemClones[index].SetItem(_machine.GetIconByIndex(randomIndex), null, randomIndex);
        }
    }

    /// <summary>
    /// This uses each item's stored iconIndex, whereas OnChangeBlurIcon uses the result ids.
    /// </summary>
    public void OnChangeCurrentBlurIcon(int index) {
        if (index < 0) {
            itemClones.ForEach(a=> {
                a.SetIcon(_machine.GetIconBlurByIndex(a.iconIndex));
            });

            items.ForEach(a => {
                a.SetIcon(_machine.GetIconBlurByIndex(a.iconIndex));
            });
        }
        else if (index < items.Count) {
            items[index].SetIcon(_machine.GetIconBlurByIndex(items[index].iconIndex));
        }
        else {
            index -= items.Count;
            itemClones[index].SetIcon(_machine.GetIconBlurByIndex(itemClones[index].iconIndex));
        }
    }

    public void OnChangeBlurIconRandom(int index) {
        if (index < 0) {
            itemClones.ForEach(a=> {
                a.SetIcon(_machine.GetRandomIconBlur());
            });

            items.ForEach(a => {
                a.SetIcon(_machine.GetRandomIconBlur());
            });
        }
        else if (index < items.Count) {
            items[index].SetIcon(_machine.GetRandomIconBlur());
        }
        else {
            index -= items.Count;
            itemClones[index].SetIcon(_machine.GetRandomIconBlur());
        }
    }

    public void OnChangeBlurIcon(int index) {
        if (index < 0) {
            itemClones.ForEach(a=> {
                a.SetIcon(_machine.GetIconBlurByIndex(a.iconIndex));
            });

            // Only the sprite is set, so iconIndex keeps its old value until OnChangeRealIcon
            // runs.
            for (int i = 0; i < items.Count; i++) {
                items[i].SetIcon(_machine.GetIconBlurByIndex(ids[i]));
            }
        }
        else if (index < items.Count) {
            items[index].SetIcon(_machine.GetIconBlurByIndex(ids[index]));
        }
        else {
            index -= items.Count;
            int randomIndex = UnityEngine.Random.Range(0, _machine.sprIcons.Count);
            itemClones[index].SetItem(_machine.GetIconBlurByIndex(randomIndex), null, randomIndex);
        }
    }

    public void OnSetAnimationSlowDown(string json) {
        XOSlotMachineSlowDownConfig config = JsonUtility.FromJson<XOSlotMachineSlowDownConfig>(json);
		
        // The target comes from the current animator speed: speed 1.2 and rate 0.5 tween down to
        // 0.6 over config.time seconds.
        float newSpeed = anim.speed * config.rate;
		
        LeanTween.value(gameObject, (newNumber) =>
        {
            anim.speed = newNumber;
        }, this.anim.speed, newSpeed, config.time);
    }

    public void ShowItemWin(List<int> itemWins) {
        // With an empty list, no item is marked as a loss either.
        if (itemWins.Count <= 0) return;
        foreach (var item in items) {
            if (itemWins.Contains(item.index)) {
                item.ShowWin();
            }
            else {
                item.ShowLose();
            }
        }
    }

    public void HideItemWin() {
        items.ForEach(a=> {
            a.HideWin();
        });
    }

    public void HideItemWin(List<int> itemIds) {
        foreach (var item in items) {
            // Only items whose index is in the list are hidden; the others keep their state.
            if (itemIds.Contains(item.index)) {
                item.HideWin();
            }
        }
    }

    public void ClearUI() {
        items.ForEach(a=> {
            a.HideWin();
        });
    }
}
