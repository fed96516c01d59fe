/// <summary>
/// Two weapon kinds, range (0) and melee (1) by declaration order.
/// </summary>
public enum WeaponType
{
    range,
    melee
}
