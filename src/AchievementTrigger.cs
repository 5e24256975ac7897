/*
 * Raises an achievement event of the configured type when a player-tagged collider enters outside
 * replays, or when called directly.
 */
using UnityEngine;

public class AchievementTrigger : MonoBehaviour
{
	public AchievementTriggerType type;

	void OnTriggerEnter2D(Collider2D collision)
	{
		if (LevelLifecycleManager.IsReplay()) return;
		if (collision.tag == TAGS.PLAYER)
		{
			EventManager.Instance.SendGameMessage(new GameEvent(GameEvent.Type.AchievementEvent, type));
		}
	}

	/// <summary>
	/// Callable directly; skips the replay and tag checks.
	/// </summary>
	public void SendAchievemntEvent()
	{
		EventManager.Instance.SendGameMessage(new GameEvent(GameEvent.Type.AchievementEvent, type));
	}
}
