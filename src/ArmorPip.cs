using UnityEngine;

// Pulses exactly like a health pip when marked (Mark comes from HealthPip).
public class ArmorPip : HealthPip
{
}
