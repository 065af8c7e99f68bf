using UnityEngine;


/// <summary>
/// What an enemy producer makes: productionBaseAmt every productionInterval game ticks.
/// </summary>
public class ProducerManager : MonoBehaviour
{
	public int productionBaseAmt;
	public int productionInterval;
}
