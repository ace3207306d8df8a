using SimpleLocalization;
using System;
using UnityEngine;
using Object = UnityEngine.Object;


/// <summary>
/// Moves each element by an offset derived from either the target's local position or the raw mouse
/// pixel position.
/// </summary>
public class ParallaxController : MonoBehaviour
{
	// Inspector Settings							
	public ParallaxControl control;			// Используем объект или позицию мыши
	public Transform targetTransfom;		// Объект относительно которо работает слои
	public bool catchTarget;				// Хватать ли слои за объект или же смещение слоёв относительно перемещения объекта
	public bool useOffset;					// Включить ли смещение слоя на начальную координату слоя
	public ParallaxObject[] elements;		// Эелементы для параллакса

	// ----

	private Vector3 _lastTargetPosition;

	private void Start()
	{
		if(control == ParallaxControl.ObjectPosition)
		{
			// Falls back to the cursor when no target is assigned, so Update and Calc never read a
			// null target in object mode.
			if(targetTransfom == null)	// Если выделенный объект не задан, то управляем по позиции курсора
			{
				control = ParallaxControl.MousePosition;
			}
			else
			{
				_lastTargetPosition = targetTransfom.localPosition;
			}
		}

		for(int i = 0; i < elements.Length; i++)
		{
			if(elements[i].gameObject != null)
			{
				elements[i].startPosition = elements[i].gameObject.transform.localPosition;
				elements[i].catchOffset = elements[i].startPosition - transform.localPosition;		// Смещение за объект
				elements[i].catchOffset.z = 0;

				// Смещение начальных координат из-за смещения производимого нами
				Vector3 value = Calc(elements[i]);

				if(useOffset == true)
				{
					elements[i].startOffset = elements[i].startPosition - value;
					elements[i].startOffset.z = 0;
				}
				else
				{
					elements[i].startOffset = Vector3.zero;
				}
			}
		}
	}

	private void Update()
	{
		// Расчёт основан на положении мыши

		Vector3 currentPosition;

		if(control == ParallaxControl.ObjectPosition)
		{
			currentPosition = targetTransfom.localPosition;
		}
		else
		{
			currentPosition = Input.mousePosition;
		}

		// Skips work while the input has not moved since the last frame.
		if(Vector3.Distance(currentPosition, _lastTargetPosition) == 0)
			return;

		for(int i = 0; i < elements.Length; i++)
		{
			if(elements[i].gameObject != null)
			{
				elements[i].gameObject.transform.localPosition = Calc(elements[i]);
			}
		}

		_lastTargetPosition = currentPosition;
	}

	// Вычисление смещения 
	private Vector3 Calc(ParallaxObject obj)
	{
		if(obj == null || obj.gameObject == null)
			return Vector3.zero;

		Vector3 value = new Vector3();

		Vector3 currentPosition;

		if(control == ParallaxControl.ObjectPosition)
		{
			currentPosition = targetTransfom.localPosition;
		}
		else
		{
			currentPosition = Input.mousePosition;
		}


		int directionHorizontalMulty = (obj.horizontalDirection == ParallaxDirection.Left) ? 1 : -1;
		int directionVerticalMulty = (obj.verticalDirection == ParallaxDirection.Top) ? 1 : -1;

		if(obj.mass != 0)
		{
			// X AND Y
			if(obj.Mode == TargetUseAxis.Both)
			{
				// Larger mass gives smaller movement; e.g. mouse x 500 with mass 50 moves 10
				// units. Mass 0 leaves no offset; the sign of mass is ignored.
				value.x = currentPosition.x / Mathf.Abs(obj.mass) * directionHorizontalMulty;
				value.y = currentPosition.y / Mathf.Abs(obj.mass) * directionVerticalMulty;
			}
			// ONLY X 
			else if(obj.Mode == TargetUseAxis.X)
			{
				value.x = currentPosition.x / Mathf.Abs(obj.mass) * directionHorizontalMulty;
				value.y = currentPosition.x / Mathf.Abs(obj.mass) * directionVerticalMulty;
			}
			// ONLY Y
			else if(obj.Mode == TargetUseAxis.Y)
			{
				value.x = currentPosition.y / Mathf.Abs(obj.mass) * directionHorizontalMulty;
				value.y = currentPosition.y / Mathf.Abs(obj.mass) * directionVerticalMulty;
			}
		}

		value.z = 0;

		if(obj.horizontalDirection == ParallaxDirection.None)
		{
			value.x = 0;
		}

		if(obj.verticalDirection == ParallaxDirection.None)
		{
			value.y = 0;
		}

		if(catchTarget == true && targetTransfom != null)
		{
			// With catchTarget the layer follows the target's position plus its initial distance
			// from this object; with no target it moves from its start as without catchTarget.
			value = (obj.startOffset + targetTransfom.localPosition) + obj.catchOffset + value;
		}
		else
		{
			value = (obj.startOffset + obj.startPosition) + value;
		}

		value.z = obj.gameObject.transform.localPosition.z;

		// Вертикальная граница смещения
		if(directionVerticalMulty < 0 && value.y > obj.startPosition.y)
		{
			value.y = obj.startPosition.y;
		}

		return value;
	}
}

[Serializable]
public class ParallaxObject
{
	public TargetUseAxis Mode;				// ОСИ расчёта смещения слоёв
	public GameObject gameObject;			// Перемещаемый объект
	[HideInInspector]
	public Vector3 startPosition;			// Стартовая позиция объекта / слоя
	[HideInInspector]
	public Vector3 startOffset;				// Смещение при включённом смещении к точке старта
	[HideInInspector]
	public Vector3 catchOffset;				// Смещение за точку старта (Если childrens = false)
	public float mass;						// Масса / множитель
	public ParallaxForce force;				// Сила взаимодействия слоёв
	public ParallaxDirection horizontalDirection;	// Горизонтальное направление смещения слоя (вправо / влево)
	public ParallaxDirection verticalDirection;		// Вертикальное направление смещения слоя (вверх / вниз)
}
