/*
 * A level's colour settings as the inspector holds them; nothing reads them.
 */
using System;

[Serializable]
public class HSVSettings
{
}
