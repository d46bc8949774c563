/*
 * Persists player progress and settings in Unity PlayerPrefs through a shared instance. Each
 * property reads or writes its own key directly, with no cached copy. Setters call Serialize,
 * which flushes PlayerPrefs to storage, so each assignment is saved at once. The block layout is
 * kept as one JSON string, and clearing it also resets Level and GetScoreObj. Gold and the three
 * item counters clamp at zero and raise PropertyChanged when the stored value differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using JsonFx.Json;

/// <summary>
/// Element type of the JSON list stored under the BlockMatrix key.
/// </summary>
public struct BlockItemInfo
{
    public string tag;
    public int x;
    public int y;
}

public class UserData : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Created eagerly. Any other instance reads the same PlayerPrefs keys but has its own
    /// PropertyChanged subscribers.
    /// </summary>
    static UserData s_instance = new UserData();

    public static UserData Instance
    {
        get
        {
            return s_instance;
        }
    }

    public UserData() {
    }

    protected void Serialize()
    {
        PlayerPrefs.Save();
    }

    public void DeleteAll()
    {
        // Removes every PlayerPrefs key, not only those used here, and raises no PropertyChanged.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Debug.Log("PlayerPrefs.DeleteAll");
    }

    public IEnumerable<BlockItemInfo> BlockMatrix
    {
        get
        {
            var contents = PlayerPrefs.GetString("BlockMatrix");
            // GetString yields an empty string for a missing key, so a cleared or never-saved
            // layout gives an empty sequence.
            if (string.IsNullOrEmpty(contents))
                return Enumerable.Empty<BlockItemInfo>();
            var settings = new JsonReaderSettings();
            // Reading goes through BlockItemInfoConverter while writing uses GX.Json.Serialize, so
            // the two formats have to stay compatible.
            settings.AddTypeConverter(new BlockItemInfoConverter());
            var reader = new JsonReader(contents, settings);
            var result = reader.Deserialize<IEnumerable<BlockItemInfo>>();
            return result;
        }
        set
        {
            // Null erases the layout and zeroes Level and GetScoreObj through their setters, each
            // of which saves too, so Serialize runs three times.
            if (value == null)
            {
                PlayerPrefs.DeleteKey("BlockMatrix");
                Level = 0;
                GetScoreObj = 0;
            }
            else
            {
                var contents = GX.Json.Serialize(value);
                PlayerPrefs.SetString("BlockMatrix", contents);
            }
            Serialize();
        }
    }

    public bool HalfWork
    {
        get
        {
            return !string.IsNullOrEmpty(PlayerPrefs.GetString("BlockMatrix"));
        }
    }

    public int Level
    {
        get
        {
            return PlayerPrefs.GetInt("Level");
        }
        set
        {
            // Zero or less deletes the key, and a missing key reads as 0, so setting -3 reads back
            // as 0.
            if (value <= 0)
                PlayerPrefs.DeleteKey("Level");
            else
                PlayerPrefs.SetInt("Level", value);
            Serialize();
        }
    }

    public int GetScoreObj
    {
        get
        {
            return PlayerPrefs.GetInt("GetScoreObj");
        }
        set
        {
            if (value <= 0)
                PlayerPrefs.DeleteKey("GetScoreObj");
            else
                PlayerPrefs.SetInt("GetScoreObj", value);
            Serialize();
        }
    }

    public int Gold
    {
        get
        {
            // A missing key reads as 20, so a new or wiped profile starts with 20 gold.
            return PlayerPrefs.GetInt("Gold", 20);
        }
        set
        {
            // Compares before clamping: with Gold at 0, setting -5 stores 0 again and still raises
            // PropertyChanged.
            if (value == Gold) return;
            PlayerPrefs.SetInt("Gold", Math.Max(0, value));
            Serialize();
            OnPropertyChanged("Gold");
        }
    }

    public int ItemDestroy
    {
        get
        {
            return PlayerPrefs.GetInt("ItemDestroy");
        }
        set
        {
            // Same rule as Gold, except a missing key reads as 0.
            if (value == ItemDestroy) return;
            PlayerPrefs.SetInt("ItemDestroy", Math.Max(0, value));
            Serialize();
            OnPropertyChanged("ItemDestroy");
        }
    }

    public int ItemReturn
    {
        get
        {
            return PlayerPrefs.GetInt("ItemReturn");
        }
        set
        {
            if (value == ItemReturn) return;
            PlayerPrefs.SetInt("ItemReturn", Math.Max(0, value));
            Serialize();
            OnPropertyChanged("ItemReturn");
        }
    }

    public int ItemRefresh
    {
        get
        {
            return PlayerPrefs.GetInt("ItemRefresh");
        }
        set
        {
            if (value == ItemRefresh) return;
            PlayerPrefs.SetInt("ItemRefresh", Math.Max(0, value));
            Serialize();
            OnPropertyChanged("ItemRefresh");
        }
    }

    public int HighScore
    {
        get
        {
            return PlayerPrefs.GetInt("HighScore");
        }
        set
        {
            // Stored as given, with no clamp, comparison or change event.
            PlayerPrefs.SetInt("HighScore", value);
            Serialize();
        }
    }

    public int Volume
    {
        get
        {
            return PlayerPrefs.GetInt("Volume", 1);
        }
        set
        {
            PlayerPrefs.SetInt("Volume", value);
            Serialize();
        }
    }

    public bool IsGuide(string name)
    {
        // Any nonzero stored value counts as set, and a missing key reads 0.
        return PlayerPrefs.GetInt("Guide." + name) == 0 ? false : true;
    }

    public void SetGuide(string name)
    {
        // Within UserData, only DeleteAll clears a flag once it is set.
        PlayerPrefs.SetInt("Guide." + name, 1);
        Serialize();
    }

    public bool IsReward(string name)
    {
        return PlayerPrefs.GetInt("Reward." + name) == 0 ? false : true;
    }

    public void SetReward(string name)
    {
        PlayerPrefs.SetInt("Reward." + name, 1);
        Serialize();
    }


    public bool IsGift(string name)
    {
        return PlayerPrefs.GetInt("Gift." + name) == 0 ? false : true;
    }

    public void SetGift(string name)
    {
        PlayerPrefs.SetInt("Gift." + name, 1);
        Serialize();
    }

    protected virtual void OnPropertyChanged(string propertyName)
    {
        // The null check skips raising when nothing has subscribed.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
