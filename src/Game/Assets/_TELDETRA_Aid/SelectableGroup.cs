using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public sealed class SelectableGroup
{
    [SerializeField]
    private List<Selectable> selectables = null;
    public List<Selectable> Selectables => selectables;

    public SelectableGroup(Selectable selectable)
    {
        selectables = new List<Selectable>() { selectable };
    }

    public SelectableGroup(List<Selectable> selectables)
    {
        this.selectables = selectables;
    }

    public SelectableGroup(Selectable[] selectables)
    {
        if (this.selectables == null)
            this.selectables = new List<Selectable>();

        for (int i = 0; i < selectables.Length; i++)
        {
            this.selectables.Add(selectables[i]);
        }
    }

    public Selectable GetSelectableOrLast(int index)
    {
        if (index < selectables.Count)
            return selectables[index];

        return selectables[selectables.Count - 1];
    }
}
