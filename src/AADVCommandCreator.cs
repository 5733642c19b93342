/*
 * Base for objects that turn a command string into an action command.
 */
#pragma warning disable

public abstract class AADVCommandCreator
{
  public abstract MarbleADVObjectActionCommand.IActionCommand CreateActionCommand(string extraParams);
}
