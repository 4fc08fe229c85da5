/*
 * Maps a grid flag and its data value to a sprite name; only Stone and Chocolate produce names,
 * and every other flag yields an empty string.
 */
using UnityEngine;

public class GridUtil {

    public GridUtil() {
    }

    public static string GetGridSpriteName(GridFlag flag, int flag_data = 0) {
        string sprite = string.Empty;
        switch (flag) {
            case GridFlag.Stone:
                // Stone data 0 gives the plain sprite, values up to 10 pick a numbered variant,
                // and anything above 10 is capped at Stone_10.
                if (flag_data == 0) {
                    sprite = "Stone";
                } else if (flag_data <= 10) {
                    sprite = "Stone_" + flag_data; // 1 - 10
                } else {
                    sprite = "Stone_10";
                }
                break;
            case GridFlag.Cage:
                break;
            case GridFlag.Chocolate:
                // Chocolate data 1, 0 and 11 each have their own sprite; every other value, such
                // as 10 or 12, falls back to BlackChocolate1.
                if(flag_data==1){
                    sprite = "curlicue";
                } else if(flag_data==0) {
                    sprite = "Chocolate";
                } else if(flag_data==11){
                    sprite = "BlackChocolate2";
                }else{
                    sprite = "BlackChocolate1";
                }
                break;
            case GridFlag.Jelly:
                break;
            case GridFlag.JellyDouble:
                break;
            default:
                break;
        }
        return sprite;
    }
}
