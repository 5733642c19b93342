/*
 * Holds a single gadget-ID filter for gadget lists, with a flag that tells whether the list
 * reflects the current setting.
 */
using UnityEngine;

//定義情報にあるフィールド毎のソートオブジェクトクラス
//このオブジェクトはフィールドの並び情報だけ保持する、ゲーム中オブジェクト
public class GadgetInventory_Filter {
    public GadgetInventory_Filter()
    {

    }

    //使うのがGadgetIDだけだったので、リフレクションしない構造にしました
    public int GadgetID = -1;

    /// <summary>
    /// Resets the ID to -1, which FilterPredicate treats as no filtering. IsApplied is left as it
    /// was.
    /// </summary>
    public void Clear()
    {
        GadgetID = -1;
    }

    //自身と対象のソート情報に差異があるか？
    public bool HasChange(GadgetInventory_Filter b)
    {
        if (GadgetID != b.GadgetID)
        {
            return true;
        }
        return false;
    }

    //対象のソート情報に書き換える
    public void Copy(GadgetInventory_Filter b)
    {
        if (HasChange(b))
        {
            GadgetID = b.GadgetID;
            IsApplied = false;
        }
    }

	//現在の条件設定を適用済か？
	public bool IsApplied { get; private set; }

    //フィルタ済のため、保持中の情報と差異が無い状態へ
    public void SetApplied()
    {
        IsApplied = true;
    }

    /// <summary>
    /// Any negative GadgetID lets every entry through. Otherwise only entries whose gadget_id
    /// equals it pass; for example, GadgetID 12 keeps only gadget_id 12.
    /// </summary>
    public bool FilterPredicate(UIGadgetEntry cardEntry)
    {
        //GadgetIDによる絞り込み
        if (GadgetID >= 0 && GadgetID != cardEntry.Gadget.gadget_id)
        {
            return false;
        }
        
        return true;
    }
}
