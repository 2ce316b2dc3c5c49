/*
 * Formats cash amounts with a space every three digits from the right, through a lazily created
 * shared instance whose virtual formatter the static helpers call.
 */
using UnityEngine;

[System.Serializable]
public class GlobalUtilities
{
    [System.NonSerialized]
    public static GlobalUtilities instance;

    GlobalUtilities()
    {

    }

    public static GlobalUtilities GetInstance()
    {
        if(instance == null)
            instance = new GlobalUtilities();
        return instance;
    }

    public virtual string InternalFormatCash(string input)
    {
        string output = string.Empty;
        for (int i = 0; i < input.Length; i++)
        {
            // Digits are read from the end, so groups are counted from the right: "1234567"
            // becomes "1 234 567".
            if (i > 0 && i % 3 == 0)
                output = " " + output;
            output = input[input.Length - 1 - i] + output;
        }
        return output;
    }

    public static string FormatCash(string input)
    {
        return GetInstance().InternalFormatCash(input);
    }

    public static string FormatCash(int input)
    {
        return GetInstance().InternalFormatCash(input.ToString());
    }

    public static string getCurrentCash()
    {
        // Reads the stored Cash integer, which is 0 if unset, then prefixes a dollar sign.
        return "$" + GetInstance().InternalFormatCash(PlayerPrefs.GetInt("Cash").ToString());
    }
}
