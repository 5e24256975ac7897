/*
 * A route panel whose behaviour comes entirely from UIPanelBase.
 */
using UnityEngine;

public class RabbitRushLockedPanel : UIPanelBase {
}
