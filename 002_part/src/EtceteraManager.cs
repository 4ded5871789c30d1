using UnityEngine;
using Prime31;


#if UNITY_IPHONE
#endif


public class EtceteraManager : AbstractManager
{
    public EtceteraManager()
    {
    }
}
