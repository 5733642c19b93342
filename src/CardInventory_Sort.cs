/*
 * Holds the card list's chosen sort column and hands out a matching comparer for UICardEntry
 * lists. Each nested comparer falls back to ComparerID, so ties are broken by character_id and
 * then card_id, both ascending, which gives every sort a fixed order for equal keys. SetSort and
 * Copy change CurrentSort, and clear IsApplied only when the value really changes. SetApplied sets
 * the flag again once the caller has re-sorted. GetComparison looks the current column up in a
 * shared static table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//定義情報にあるフィールド毎のソートオブジェクトクラス
//このオブジェクトはフィールドの並び情報だけ保持する、ゲーム中オブジェクト

public class CardInventory_Sort {

    /// <summary>
    /// Base ordering: ascending character_id, then ascending card_id among cards of the same
    /// character.
    /// </summary>
    public class ComparerID : Comparer<UICardEntry>
    {
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.Card.character_id == y.Card.Card.character_id)
            {
                return x.Card.card_id.CompareTo(y.Card.card_id);
            }
            return x.Card.Card.character_id.CompareTo(y.Card.Card.character_id);
        }
    }

    public class ComparerLevel : ComparerID
    {
        /// <summary>
        /// Higher level comes first. For levels 5 and 3, y.level.CompareTo(x.level) gives
        /// 3.CompareTo(5), which is negative, so the level-5 card is placed ahead. Equal levels use
        /// the ID order.
        /// </summary>
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.level == y.Card.level)
            {
                return base.Compare(x, y);
            }
            return y.Card.level.CompareTo(x.Card.level);
        }
    }

    public class ComparerRarity : ComparerID
    {
        /// <summary>
        /// The Rarity, HP, ATK, DEF, SP and LUCK comparers follow the same pattern: the arguments
        /// are swapped to put larger values first, and ties go to ComparerID.
        /// </summary>
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.Card.rarity_id == y.Card.Card.rarity_id)
            {
                return base.Compare(x, y);
            }
            return y.Card.Card.rarity_id.CompareTo(x.Card.Card.rarity_id);
        }
    }

    public class ComparerHP : ComparerID
    {
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.hp == y.Card.hp)
            {
                return base.Compare(x, y);
            }
            return y.Card.hp.CompareTo(x.Card.hp);
        }
    }

    public class ComparerATK : ComparerID
    {
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.atk == y.Card.atk)
            {
                return base.Compare(x, y);
            }
            return y.Card.atk.CompareTo(x.Card.atk);
        }
    }

    public class ComparerDEF : ComparerID
    {
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.def == y.Card.def)
            {
                return base.Compare(x, y);
            }
            return y.Card.def.CompareTo(x.Card.def);
        }
    }

    public class ComparerSP : ComparerID
    {
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.sp == y.Card.sp)
            {
                return base.Compare(x, y);
            }
            return y.Card.sp.CompareTo(x.Card.sp);
        }
    }

    public class ComparerLUCK : ComparerID
    {
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.luck == y.Card.luck)
            {
                return base.Compare(x, y);
            }
            return y.Card.luck.CompareTo(x.Card.luck);
        }
    }

    public class ComparerDATE : ComparerID
    {
        /// <summary>
        /// Larger created_at values come first; equal values fall through to the ID order.
        /// </summary>
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.created_at == y.Card.created_at)
            {
                return base.Compare(x, y);
            }
            return y.Card.created_at.CompareTo(x.Card.created_at);
        }
    }

    public class ComparerELEMENT : ComparerID
    {
        /// <summary>
        /// Unlike the stat comparers, element_id is compared without swapping, so smaller element
        /// IDs come first.
        /// </summary>
        public override int Compare(UICardEntry x, UICardEntry y)
        {
            if (x.Card.element_id == y.Card.element_id)
            {
                return base.Compare(x, y);
            }
            return x.Card.element_id.CompareTo(y.Card.element_id);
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
        LUCK = 6,
        Date = 7,
        Element = 8
    }

    //デフォルトの指定並び順
    public const Sorts DefaultSort = Sorts.Element;

    //ソートクラスのテーブルから並び方法を呼ぶ為のもの
    private static readonly Dictionary<Sorts, Comparer<UICardEntry>> SortDics = new Dictionary<Sorts, Comparer<UICardEntry>>
    {
        { Sorts.None, new ComparerID() },
        { Sorts.Level, new ComparerLevel() },
        { Sorts.Rarity, new ComparerRarity() },
        { Sorts.HP, new ComparerHP() },
        { Sorts.ATK, new ComparerATK() },
        { Sorts.DEF, new ComparerDEF() },
        { Sorts.SP, new ComparerSP() },
        { Sorts.LUCK, new ComparerLUCK() },
        { Sorts.Date, new ComparerDATE() },
        { Sorts.Element, new ComparerELEMENT() }
    };

    /// <summary>
    /// GetComparison returns this when CurrentSort has no table entry, such as an int cast to Sorts
    /// outside the declared values. Every declared Sorts value, None included, has an entry.
    /// </summary>
    private static Comparer<UICardEntry> defaultComparer = new ComparerID();

    //現在どのソートタイプを指定しているか
    public Sorts CurrentSort { get; private set; }
    //現在の条件設定を適用済か？
    public bool IsApplied { get; private set; }

    /// <summary>
    /// CurrentSort starts at Element while IsApplied stays false, so a new instance reads as not
    /// yet applied.
    /// </summary>
    public CardInventory_Sort()
    {
        CurrentSort = DefaultSort;
    }

    public void SetApplied() {
        IsApplied = true;
    }

    //自身と対象のソート情報に差異があるか？
    public bool HasChange(CardInventory_Sort b)
    {
        // Only the sort column counts as a change; IsApplied is not compared.
        if (CurrentSort != b.CurrentSort)
        {
            return true;
        }
        return false;
    }

    //対象のソート情報に書き換える
    public void Copy(CardInventory_Sort b)
    {
        // Copying an equal setting leaves IsApplied untouched, so a list already sorted by that
        // column is not marked for re-sorting.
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
    /// Returns the shared comparer instance from the static table, so all instances with the same
    /// CurrentSort get the same object.
    /// </summary>
    public IComparer<UICardEntry> GetComparison()
    {
        Comparer<UICardEntry> value;
        bool isFind = SortDics.TryGetValue(CurrentSort, out value);
        if (!isFind)
        {
            value = defaultComparer;
        }
        return value;
    }
}
