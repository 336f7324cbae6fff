/*
 * A Building subclass that declares no members and inherits everything from Building.
 */
using UnityEngine;

public class Blacksmith : Building
{
}
