/// <summary>
/// The NPC's location marker: it follows its target as HUDFollowTarget does.
/// </summary>
public class HUDFollowLocation : HUDFollowTarget
{
}
