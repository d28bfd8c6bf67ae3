using System;

/// <summary>
/// One row of the "attack_energy_shop" table. The table is loaded with the others; no code reads
/// its rows.
/// </summary>
[Serializable]
public class AttackEnergyShopModel : BaseModel<AttackEnergyShopModel>
{
    public string Name;
}
