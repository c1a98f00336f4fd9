/*
 * An empty behaviour; the tests only check whether it is enabled.
 */
using UnityEngine;


public class CharacterHitman : MonoBehaviour
{
}
