/*
 * Holds the list of card-combination entries and looks one up by help slot or by id; each lookup
 * returns the first match, or null when nothing matches.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class ConfigMauBinh
{
    public List<ConfigMauBinhItem> cards;

    public List<int> special_ids;

    public ConfigMauBinh()
    {
        cards = new List<ConfigMauBinhItem>();
    }

    public ConfigMauBinhItem GetConfigByHelpIndex(int index)
    {
        return cards.FirstOrDefault((ConfigMauBinhItem a) => a.help_index == index);
    }

    public ConfigMauBinhItem GetConfigById(int id)
    {
        return cards.FirstOrDefault((ConfigMauBinhItem a) => a.id == id);
    }

    public ConfigMauBinhItem GetSpecialConfigById(int id)
    {
        // Only entries whose chi is above 1 match, so an id whose entry has chi 0 or 1 gives null.
        return cards.FirstOrDefault((ConfigMauBinhItem a) => a.id == id && a.chi > 1);
    }
}
