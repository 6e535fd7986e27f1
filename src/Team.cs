/*
 * Team name, player count and locale, fixed at construction. The private fields are serialized
 * through SerializeField, and only the name is exposed.
 */
using Prilalia;
using System;
using UnityEngine;

[Serializable]
public class Team
{
    [SerializeField]
    private int playerCount;

    [SerializeField]
    private string Locale;

    [SerializeField]
    private string name = "";
    public string Name
    {
        get { return name; }
    }

    public Team(string name, int playerCount, string locale)
    {
        this.name = name;
        this.playerCount = playerCount;
        this.Locale = locale;
    }
}
