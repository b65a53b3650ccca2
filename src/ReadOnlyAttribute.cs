/*
 * Empty PropertyAttribute subclass used as a marker on serialized fields; it carries no data.
 */
using UnityEngine;

public class ReadonlyAttribute : PropertyAttribute 
{
}
