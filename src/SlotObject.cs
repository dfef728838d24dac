/*
 * Component that only holds a Property list, serialized by Unity through the public array.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotObject : MonoBehaviour
{
	/// <summary>
	/// Unity saves these as implicit integers from 0, so reordering or inserting values changes
	/// saved data.
	/// </summary>
	public enum Property
	{
		Scaffale,
		MobileAlto,
		Culla,
		Pavimento,
		Pareti,
		Armadio,
		Singolo,
		Doppio,
		Triplo,
		Quadruplo,
		Bocca,
		Tent,
		Carillon,
		Pillow,
		CullaInterna,
		Quilt,
		Tetto,
		CullaBordo,
		GruppoGiochi1,
		Gioco1,
		Gioco2,
		Gioco3,
		Gioco4,
		Gioco5,
		Gioco6,
		Gioco7,
		Gioco8
	}

	public SlotObject.Property[] properties;
}
