/*
 * Facebook request kinds; SendInvitation is the only member, valued zero.
 */
namespace Assets.Scripts.Social
{
	public enum FacebookRequestTypes
    {
		SendInvitation
    }
}
