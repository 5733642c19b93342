/*
 * Forwards a skill request to the entity's SkillController, aimed at its current target. It reads
 * the skill id, animation id and buffered flag from the parameters and returns the controller's
 * result.
 */
using UnityEngine;


public class EntitySkillCommand : AEntityCommand
{
    public override ActionResult ExecuteCommand(EntityController entity, CommandParameters param)
    {
        if (entity.SkillController != null)
        {
            EntityController targetEntity = entity.TargetController.Target;
            bool isBuffered = param.BoolParam;
            int skillID = param.IntParam;
            int skillAnimID = param.IntParam_01;
            return entity.SkillController.ExecuteAction(targetEntity, skillID, skillAnimID, isBuffered);
        }

        return ActionResult.Failure;
    }
}
