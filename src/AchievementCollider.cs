/*
 * Raises an achievement event carrying the configured type when a player-tagged object collides,
 * except during replays.
 */
using UnityEngine;

public class AchievementCollider : MonoBehaviour
{
	public AchievementTriggerType type;

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (LevelLifecycleManager.IsReplay()) return;
		if (collision.gameObject.tag == TAGS.PLAYER)
		{
			EventManager.Instance.SendGameMessage(new GameEvent(GameEvent.Type.AchievementEvent, type));
		}
	}
}
