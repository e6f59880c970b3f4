/// <summary>
/// Fills six stat fields of a unit panel from whole-number values, shown as plain decimal text, and
/// turns the weapon type into a short label.
/// </summary>
public class UnitParamsView : UIContainer
{
    public UIParamField damageParam;
    public UIParamField typeParam;
    public UIParamField armorParam;
    public UIParamField speedParam;
    public UIParamField supplyParam;
    public UIParamField timeParam;

    //-------------------------------------------------------------------------------------------------
    public void SetParams( int damage, UnitWeapon.Type type, int armor, int speed, int supply, int time )
    {
        damageParam.value = damage.ToString();
        typeParam.value = ConvertType( type );
        armorParam.value = armor.ToString();
        speedParam.value = speed.ToString();
        supplyParam.value = supply.ToString();
        timeParam.value = time.ToString();
    }
    //-------------------------------------------------------------------------------------------------
    private string ConvertType( UnitWeapon.Type type )
    {
        switch( type )
        {
            case UnitWeapon.Type.AntiGround: return "Gnd";
            case UnitWeapon.Type.AntiAir: return "Air";
            case UnitWeapon.Type.Universal: return "Any";
        }

        // Any other weapon type value is shown as "None".
        return "None";
    }
}
