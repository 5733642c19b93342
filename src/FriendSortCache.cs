/*
 * A card sort cache whose confirm step simply runs the base-class behaviour.
 */
using UnityEngine;

public class FriendSortCache : ACardSortCache
{
    public FriendSortCache()
    {

    }

    //並び不変のみなので、std実装をそのまま受け取る。
    public override void ReadyToConfirm() {
        base.ReadyToConfirm();
    }
}
