/*
 * Shows a hint object for each gift the player has found and keeps the found flags in a JSON save
 * file under the mod folder. Start sizes the flag array to the hint objects, reads the save or
 * creates one, and shows the hints of found gifts. MakeGiftFound sets one flag, updates the hints,
 * rewrites the file and reloads it. Entries are keyed by the gift index as text, with the values
 * true or false.
 */
using NGA.JsonSaveSystem;
using UnityEngine;

public class ModmasHintBoard : MonoBehaviour
{
    public GameObject[] giftHintObjects;

    private bool[] isgiftfound;

    private ExtensibleDictionary myDic;

    [SerializeField] private string mod_folder_name = string.Empty;
    private string save_file_name = "hintboard_save.json";

    private void Start()
    {
        // Must be sized before the save is read, since ReadVarsFromSaveFile writes into it.
        isgiftfound = new bool[giftHintObjects.Length];
        InitializeSaveFile();
        ReadVarsFromSaveFile();
        RefreshHints();
    }

    public void MakeGiftFound(int index)
    {
        if (index < 0 || index >= isgiftfound.Length)
        {
            Debug.LogError("Invalid gift hint index: " + index);
            return;
        }
        // Repeat reports of the same gift do nothing, so the file is written once per gift.
        if (isgiftfound[index])
            return;
        isgiftfound[index] = true;
        RefreshHints();
        RefreshSaveFile();
    }

    private void InitializeSaveFile()
    {
        var saveJson = FileIO.ReadFile(mod_folder_name, save_file_name);
        // A null read means there is no save yet; the default marks every gift as not found and is
        // written out.
        if (saveJson == null)
        {
            saveJson = CreateDefaultSaveFile();
            FileIO.WriteToFile(mod_folder_name, save_file_name, saveJson);
        }
        else // if save file is in place
        {
            myDic = ExtensibleDictionary.FromJson(saveJson);
        }
    }

    /// <summary>
    /// Also sets myDic, which the no-save path of InitializeSaveFile relies on.
    /// </summary>
    private string CreateDefaultSaveFile()
    {
        myDic = new ExtensibleDictionary();
        for (int i = 0; i < giftHintObjects.Length; i++)
        {
            myDic.AddEntry(i.ToString(), false.ToString());
        }
        return myDic.ToJson();
    }

    private void ReadVarsFromSaveFile()
    {
        for (int i = 0; i < giftHintObjects.Length; i++)
        {
            // A missing entry counts as not found. bool.Parse accepts only true or false text,
            // ignoring case, and throws otherwise.
            isgiftfound[i] = bool.Parse(myDic.GetValue(i.ToString()) ?? false.ToString());
        }
    }

    private void WriteVarsToMyDic()
    {
        if (myDic == null)
        {
            Debug.LogError("DICTIONARY MISSING IN HINT BOARD!!!");
            return;
        }
        else
        {
            for (int i = 0; i < giftHintObjects.Length; i++)
            {
                // InsertOrUpdateEntry also adds keys for hint objects added after the file was
                // created.
                myDic.InsertOrUpdateEntry(i.ToString(), isgiftfound[i].ToString());
            }
        }
    }

    private void RefreshSaveFile()
    {
        WriteVarsToMyDic();
        FileIO.WriteToFile(mod_folder_name, save_file_name, myDic.ToJson());
        // Reloads from disk right after writing, so the flags in memory match what was saved.
        myDic = ExtensibleDictionary.FromJson(FileIO.ReadFile(mod_folder_name, save_file_name));
        ReadVarsFromSaveFile();
    }

    private void RefreshHints()
    {
        for (int i = 0; i < giftHintObjects.Length; i++)
        {
            // Found gifts show their hint object; all others are hidden.
            giftHintObjects[i].SetActive(isgiftfound[i]);
        }
    }

    /// <summary>
    /// Keeps the flag array sized to the hint list in the editor; resizing keeps existing flags and
    /// fills new slots with false.
    /// </summary>
    private void OnValidate()
    {
        if (giftHintObjects != null)
        {
            if (isgiftfound == null || isgiftfound.Length != giftHintObjects.Length)
            {
                System.Array.Resize(ref isgiftfound, giftHintObjects.Length);
            }
        }
    }
}
