/*
 * Static helpers shared across the game, covering resource loading, screen visibility,
 * interpolation, parsing, hashing, PlayerPrefs access, button greying and list shuffling. The
 * PlayerPrefs int-array helpers store arrays as comma-separated text through ArrayToString. They
 * read them back through ParseIntArray.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

public class Utils {

    public static GameObject CreateGO(string prefab_path)
    {
        UnityEngine.Object res = UnityEngine.Resources.Load(prefab_path);
        // Returns null when no resource exists at the path.
        if (res == null)
            return null;
        return UnityEngine.Object.Instantiate(res) as GameObject;
    }

    public static bool IsShowInCamera(Camera c, GameObject o)
    {
        Vector3 vec = c.WorldToScreenPoint(o.transform.position);

        // Tests only the screen x and y of the object's pivot against the screen rectangle, edges
        // counted as inside.
        if (vec.x < 0 || vec.y < 0)
            return false;

        if (vec.x > Screen.width || vec.y > Screen.height)
            return false;

        return true;
    }

    //计算插值百分比
    public static float CalInterpPercent(float start, float end, float cur_value)
    {
        // Equal endpoints return 0 instead of dividing by zero.
        if (start == end)
        {
            return 0.0f;
        }

        // E.g. start 10, end 20, value 15 gives 0.5; values outside the range give results below 0
        // or above 1.
        return (cur_value - start) / (end - start);
    }

    //计算插值
    public static float CalInterpValue(float start, float end, float percent)
    {
        // Inverse of CalInterpPercent: 10, 20 and 0.5 give 15.
        return start + percent * (end - start);
    }


    public static int[] ParseIntArray(string[] ss)
    {
        int[] tint = new int[ss.Length];
        for(int i=0; i<ss.Length; i++)
        {
            // A token that is not an integer throws FormatException and the whole parse fails.
            tint[i] = int.Parse(ss[i]);
        }

        return tint;
    }

    public static float[] ParseFloatArray(string[] ss)
    {
        float[] tfloat = new float[ss.Length];
        for(int i=0; i<ss.Length; i++)
        {
            // Invariant culture makes "1.5" parse the same on devices whose locale uses a comma
            // decimal.
            tfloat[i] = float.Parse(ss[i], System.Globalization.CultureInfo.InvariantCulture);
        }
        return tfloat;
    }

    public static string ColorToHexStr(Color c)
    {
        // Alpha is dropped and channels truncate: (1, 0.5, 0) gives FF7F00.
        return ((int)(c.r*255)).ToString("X2")+((int)(c.g*255)).ToString("X2") + ((int)(c.b*255)).ToString("X2");
    }

    public static string[] ReadTextFileToArray(string path)
    {
        TextAsset text = UnityEngine.Resources.Load( path ) as TextAsset;

        // Falls back to a Config/ prefix when the plain path has no text asset.
        if (text == null)
            text = UnityEngine.Resources.Load("Config/" + path ) as TextAsset;

        // CRLF and LF-only line ends both become "\r" before splitting on "\r".
        string txt = text.text.Replace("\r\n", "\r").Replace('\n', '\r');
        // A trailing line break yields a final empty entry.
        return txt.Split('\r');
    }

    //生成Unique ID
    public static string GetUniqueID(string user = "")
    {
        string tmpName = "ID";

        System.Random random = new System.Random();
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
        double timestamp = (System.DateTime.UtcNow - epochStart).TotalSeconds;
        // Format is language, "-", platform, tick count, "-", then a random number below one
        // billion in hex.
        tmpName = Application.systemLanguage + "-" + Application.platform.ToString() + System.DateTime.Now.Ticks.ToString() + "-" + String.Format("{0:X}", random.Next(1000000000));

        Debug.Log("Generated Unique ID: " + tmpName);
        return tmpName;
    }

    public static string Strings2String(List<string> list, string splitby="-")
    {
        StringBuilder sb = new StringBuilder();
        // E.g. ["a", "b", "c"] gives "a-b-c"; an empty list gives an empty string.
        for (int i = 0; i < list.Count; i++)
        {
            sb.Append(list[i]);
            if (i != list.Count - 1)
            {
                sb.Append(splitby);
            }
        }

        return sb.ToString();
    }


    public static string Md5(string input)
    {
        MD5 md5 = MD5.Create();

        // ASCII encoding turns each non-ASCII character into '?' before hashing.
        byte[] data = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] newdata = md5.ComputeHash(data);

        StringBuilder sb = new StringBuilder();
        // The 16-byte hash becomes 32 uppercase hex digits.
        for (int i = 0; i < newdata.Length; i++)
            sb.Append(newdata[i].ToString("X2"));

        return sb.ToString();
    }

    //set button to comingsoon
    public static void SetFacebookToComingsoon(UIButton root, string bg_name, string icon_name, string label_name)
    {
        // An inactive button is left untouched.
        if (!root.gameObject.activeSelf)
            return;
        root.isEnabled = false;
        UISprite bg = UIToolkits.FindChild(root.transform, bg_name).GetComponent<UISprite>();
        UISprite icon = UIToolkits.FindChild(root.transform, icon_name).GetComponent<UISprite>();
        UILabel label = UIToolkits.FindChild(root.transform, label_name).GetComponent<UILabel>();

        bg.spriteName = "ButtonBoard_Long_gray";
        icon.spriteName = "FriendIcon";
        // If the label is localized, its key is changed so UILocalize supplies the text; otherwise
        // the text is set directly.
        UILocalize ul = label.GetComponent<UILocalize>();
        if (ul != null)
            ul.key = "Facebook_Friend";
        else
            label.text = Localization.Get("Facebook_Friend");
    }

    public static void SetPlayerPerfs(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static int GetPlayerPrefs(string key)
    {
        // A missing key reads as 0.
        if (!PlayerPrefs.HasKey(key))
            return 0;

        return PlayerPrefs.GetInt(key);
    }

    public static void SetPlayerPerfsIntArray(string key, int[] values)
    {
        // A null array leaves any stored value unchanged.
        if (values == null)
            return;

        PlayerPrefs.SetString(key, ArrayToString(values));
    }

    public static int[] GetPlayerPrefsIntArray(string key)
    {
        // Returns null for a missing key; an empty stored array reads back as "", an empty array.
        if (!PlayerPrefs.HasKey(key))
            return null;

        string ss = PlayerPrefs.GetString(key);
        return Utils.ParseIntArray(ss.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
    }

    public static string ArrayToString<T>(T[] array)
    {
        string s = string.Empty;
        for(int i=0; i<array.Length; i++)
        {
            s += array[i].ToString() + ",";
        }

        // [1, 2, 3] gives "1,2,3" and an empty array gives an empty string.
        s = s.TrimEnd(new char[] { ',' });

        return s;
    }


    public static string GetGameObjectFullPath(GameObject o)
    {
        string full_path = string.Empty;
        Transform tmpParent = o.transform;

        while (tmpParent != null)
        {
            // Names are prepended while walking up to the root, so the result runs root first and
            // ends with a slash, e.g. "UI/Panel/".
            full_path = tmpParent.gameObject.name + "/" + full_path;
            tmpParent = tmpParent.parent;
        }

        return full_path;
    }



    public static List<T> Disorder<T>(List<T> source)
    {

        List<T> result = new List<T>();
        T[] a = source.ToArray();

        // 100 passes, each swapping every slot with a random slot anywhere in the array; the
        // caller's list keeps its order since ToArray copies it.
        for (int j = 0; j < 100; j++)
        {
            for (int i = 0; i < a.Length; i++)
            {
                int randomIndex = UnityEngine.Random.Range(0, a.Length - 0);
                Swap(a, i, randomIndex);
            }
        }
        result.AddRange(a);

        return result;
    }
    public static void Swap<T>(T[] array, int indexA, int indexB)
    {
        T tmp = array[indexA];
        array[indexA] = array[indexB];
        array[indexB] = tmp;
    }



}
