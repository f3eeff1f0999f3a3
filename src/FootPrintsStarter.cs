/*
 * When a collider with FootPrints leaves this trigger and water effects are enabled, it arms that
 * character's blood or water prints for its next steps.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints Starter")]
public class FootPrintsStarter : MonoBehaviour
{
    public FootprintsType footprintsType = FootprintsType.Blood;

    public virtual bool StartFootPrints(FootPrints character)
    {
        // The coroutine runs on this starter, not the character. Any other type starts nothing,
        // yet the method still returns true.
        if (footprintsType == FootprintsType.Blood) StartCoroutine(character.PrintsTrigger("blood"));
        else if (footprintsType == FootprintsType.Water) StartCoroutine(character.PrintsTrigger("water"));

        return true;
    }

    public virtual void OnTriggerExit(Collider col)
    {
        if (!GameStatus.enableWaterEffects) return;

        FootPrints prints = col.GetComponent<FootPrints>();
        if (prints == null) return;
        StartFootPrints(prints);
    }
}
