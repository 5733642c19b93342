/// <summary>
/// A part of the normal login bonus window: the dialog holds one for the total logins and one for
/// the consecutive logins.
/// </summary>
public class LoginBonusNomalContainer : ALoginBonusContainer
{
}
