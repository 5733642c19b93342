/*
 * Holds the gadget list's chosen sort column and supplies a matching comparer for UIGadgetEntry
 * lists. Each stat and date comparer puts larger values first and falls back to ComparerID, which
 * orders by gadget_id ascending. Changes to CurrentSort through SetSort or Copy clear IsApplied
 * only when the value differs, and SetApplied marks the list as sorted again. GetComparison picks
 * the comparer from a static table keyed by Sorts and defaults to ID order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//定義情報にあるフィールド毎のソートオブジェクトクラス
//このオブジェクトはフィールドの並び情報だけ保持する、ゲーム中オブジェクト
public class GadgetInventory_Sort {

    /// <summary>
    /// This is the tie-breaker for the other comparers here. It orders by gadget_id ascending only,
    /// so two entries with the same gadget_id compare as equal.
    /// </summary>
    public class ComparerID : Comparer<UIGadgetEntry>
    {
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            return x.Gadget.gadget_id.CompareTo(y.Gadget.gadget_id);
        }
    }

    public class ComparerLevel : ComparerID
    {
        /// <summary>
        /// Higher level comes first. For x at level 2 and y at level 7, 7.CompareTo(2) is positive,
        /// so the level-7 entry goes ahead.
        /// </summary>
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            if (x.Gadget.level == y.Gadget.level)
            {
                return base.Compare(x, y);
            }
            return y.Gadget.level.CompareTo(x.Gadget.level);
        }
    }

    public class ComparerRarity : ComparerID
    {
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            if (x.Gadget.Gadget.rarity_id == y.Gadget.Gadget.rarity_id)
            {
                return base.Compare(x, y);
            }
            return y.Gadget.Gadget.rarity_id.CompareTo(x.Gadget.Gadget.rarity_id);
        }
    }

    public class ComparerHP : ComparerID
    {
        /// <summary>
        /// The HP, ATK, DEF and SP comparers use the Natural_ stat values. Each sorts in descending
        /// order, with ID order on ties.
        /// </summary>
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            if (x.Gadget.Natural_HP == y.Gadget.Natural_HP)
            {
                return base.Compare(x, y);
            }
            return y.Gadget.Natural_HP.CompareTo(x.Gadget.Natural_HP);
        }
    }

    public class ComparerATK : ComparerID
    {
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            if (x.Gadget.Natural_ATK == y.Gadget.Natural_ATK)
            {
                return base.Compare(x, y);
            }
            return y.Gadget.Natural_ATK.CompareTo(x.Gadget.Natural_ATK);
        }
    }

    public class ComparerDEF : ComparerID
    {
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            if (x.Gadget.Natural_DEF == y.Gadget.Natural_DEF)
            {
                return base.Compare(x, y);
            }
            return y.Gadget.Natural_DEF.CompareTo(x.Gadget.Natural_DEF);
        }
    }

    public class ComparerSP : ComparerID
    {
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            if (x.Gadget.Natural_SP == y.Gadget.Natural_SP)
            {
                return base.Compare(x, y);
            }
            return y.Gadget.Natural_SP.CompareTo(x.Gadget.Natural_SP);
        }
    }

    public class ComparerDATE : ComparerID
    {
        /// <summary>
        /// Larger created_at values come first; equal ones fall through to gadget_id order.
        /// </summary>
        public override int Compare(UIGadgetEntry x, UIGadgetEntry y)
        {
            if (x.Gadget.created_at == y.Gadget.created_at)
            {
                return base.Compare(x, y);
            }
            return y.Gadget.created_at.CompareTo(x.Gadget.created_at);
        }
    }

    //ボタンでソート対象を指定出来るが、それの識別用ID
    public enum Sorts {
        None = -1,
        Level = 0,
        Rarity = 1,
        HP = 2,
        ATK = 3,
        DEF = 4,
        SP = 5,
        Date = 6,
    }

    //ソートクラスのテーブルから並び方法を呼ぶ為のもの
    private static readonly Dictionary<Sorts, Comparer<UIGadgetEntry>> SortDics = new Dictionary<Sorts, Comparer<UIGadgetEntry>>
    {
        { Sorts.None, new ComparerID() },
        { Sorts.Level, new ComparerLevel() },
        { Sorts.Rarity, new ComparerRarity() },
        { Sorts.HP, new ComparerHP() },
        { Sorts.ATK, new ComparerATK() },
        { Sorts.DEF, new ComparerDEF() },
        { Sorts.SP, new ComparerSP() },
        { Sorts.Date, new ComparerDATE() },
    };

    //デフォルトの指定並び順
    public const Sorts DefaultSort = Sorts.Level;

    /// <summary>
    /// Used when CurrentSort is missing from SortDics. That can only happen for an int cast to
    /// Sorts outside the listed values, since every declared value has an entry.
    /// </summary>
    private static Comparer<UIGadgetEntry> defaultComparer = new ComparerID();

    //現在どのソートタイプを指定しているか
    public Sorts CurrentSort { get; private set; }
    //現在の条件設定を適用済か？
    public bool IsApplied { get; private set; }

    /// <summary>
    /// CurrentSort already holds Level, the enum's zero value, so SetSort(Level) finds no
    /// difference and IsApplied stays false.
    /// </summary>
    public GadgetInventory_Sort()
    {
        SetSort(DefaultSort);
    }

    public void SetApplied()
    {
		IsApplied = true;
    }

    //自身と対象のソート情報に差異があるか？
    public bool HasChange(GadgetInventory_Sort b)
    {
        if (CurrentSort != b.CurrentSort)
        {
            return true;
        }
        return false;
    }

    //対象のソート情報に書き換える
    public void Copy(GadgetInventory_Sort b)
    {
        // Equal settings are skipped, so an already applied sort is not flagged for re-sorting.
        if (HasChange(b))
        {
            CurrentSort = b.CurrentSort;
            IsApplied = false;
        }
    }

    //指定した列で並び替えを行うよう指定
    public void SetSort(Sorts sort)
    {
        if (CurrentSort != sort)
        {
            CurrentSort = sort;
            //いずれにせよ、フィルタ情報が未適用になったので
            IsApplied = false;
        }
    }

    /// <summary>
    /// Returns the shared static comparer for the current column, not a new instance.
    /// </summary>
    public IComparer<UIGadgetEntry> GetComparison()
    {
        Comparer<UIGadgetEntry> value;
        bool isFind = SortDics.TryGetValue(CurrentSort, out value);
        if (!isFind)
        {
            value = defaultComparer;
        }
        return value;
    }
}
