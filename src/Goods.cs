/*
 * Describes one item entry of a PickupType kind. Its type, index and amount are serialized. The
 * other fields are marked NonSerialized, so after deserialization they keep default values until
 * code assigns them, as the constructor does.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using System;

[Serializable]
public class Goods
{
    public PickupType goodsType = PickupType.Weapon;

    public int index;

    public int amount;

    [NonSerialized]
    public int price;

    [NonSerialized]
    public int points;

    [NonSerialized]
    public float maxPoints;

    [NonSerialized]
    public string name;

    [NonSerialized]
    public Texture texture;

    public Goods(PickupType goodsType, int index, int amount, int price, int points, float maxPoints, string name, Texture texture)
    {
        this.goodsType = goodsType;
        this.index = index;
        this.amount = amount;
        this.price = price;
        this.points = points;
        this.maxPoints = maxPoints;
        this.name = name;
        this.texture = texture;
    }
}
