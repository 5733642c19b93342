/*
 * Displays one before-and-after row of the combine result. InfoUpdate hides every widget and then
 * turns on the ones that fit the row type. Level rows compare against the given cap and luck rows
 * against a fixed cap of 99. Every other type shows both numbers, with the new one green when it
 * rose.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainUI_Combine_InfoObject : MonoBehaviour
{
    public enum eParamterID
    {
        Level = 0,
        Luck,
        Hp,
        Sp,
        ATK,
        DEF,
        NUM,
    }

    public UnityEngine.UI.Image _max_img;
    public UnityEngine.UI.Image _arrow_img;

    public UnityEngine.UI.Text _prev_num;
    public UnityEngine.UI.Text _next_num;


    public void InfoUpdate(int prev, int next, int max, eParamterID type)
    {
        // Hiding all four widgets first means each branch only has to enable what it shows.
        this._arrow_img.enabled = this._next_num.enabled = this._prev_num.enabled = this._max_img.enabled = false;

        if (type == eParamterID.Level)
        {
            this.LevelInfoUpdate(prev, next, max);
        }
        else if (type == eParamterID.Luck)
        {
            this.LuckInfoUpdate(prev, next);
        }
        else
        {
            // Hp, Sp, ATK, DEF and any other value, NUM included, take this branch.
            this.StatusInfoUpdate(prev, next);
        }
    }

    private void LevelInfoUpdate(int prev, int next, int max)
    {
        // 現在が最大値以上
        if (prev >= max)
        {
            this._max_img.enabled = true;
        }
        // 現在は最大値より低いが、強化後は最大値以上
        else if (next >= max)
        {
            // With prev 48, next 52 and max 50, the row shows 48, the arrow and the max image, but
            // no next number.
            this._max_img.enabled = this._arrow_img.enabled = this._prev_num.enabled = true;
            this._prev_num.text = prev.ToString();
        }
        else
        {
            this._next_num.text = next.ToString();
            this._prev_num.text = prev.ToString();

            this._arrow_img.enabled = this._next_num.enabled = this._prev_num.enabled = true;
            // Green only on a rise; an equal or lower value stays white.
            this._next_num.color = next <= prev ? Color.white : Color.green;
        }
    }

    private void LuckInfoUpdate(int prev, int next)
    {
        // Luck ignores InfoUpdate's max argument and uses this constant instead.
        const int LUCK_MAX = 99;

        // 現在が最大値以上
        if (prev >= LUCK_MAX)
        {
            this._max_img.enabled = true;
        }
        // 現在は最大値より低いが、強化後は最大値以上
        else if (next >= LUCK_MAX)
        {
            this._max_img.enabled = this._arrow_img.enabled = this._prev_num.enabled = true;
            this._prev_num.text = prev.ToString();
        }
        else
        {
            this._next_num.text = next.ToString();
            this._prev_num.text = prev.ToString();

            this._arrow_img.enabled = this._next_num.enabled = this._prev_num.enabled = true;
            this._next_num.color = next <= prev ? Color.white : Color.green;
        }
    }

    private void StatusInfoUpdate(int prev, int next)
    {
        this._next_num.text = next.ToString();
        this._prev_num.text = prev.ToString();

        this._arrow_img.enabled = this._next_num.enabled = this._prev_num.enabled = true;
        this._next_num.color = next <= prev ? Color.white : Color.green;
    }
}
