/// <summary>
/// A sub-mission result row that adds nothing to BattleResultEntry, whose Initialize and PlayAnim
/// the result controller calls.
/// </summary>
public class SubMissionResultEntry : BattleResultEntry { }
