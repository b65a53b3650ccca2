using System.Collections;
using UnityEngine;

public class CreditsUI : MonoBehaviour
{
	[Range(0.5f, 10f)]
	public float scrollSpeed;														// скорость прокрутки текста

	public UILabel text;															// компонент UILabel
	
	[Tooltip("Задержка после перемещения (сек.)")]
	public float waitAfterMovieng;													// задержка после окончания перетаскивания текста
	
	public GameObject settings;														// панель настроек
	
	Transform textTransform;														// transform компонента UILabel
	Vector2 screenSize;																// размеры окна
	
	bool isMoving = false;															// передвижение текста
	float startPositionMouseY = 0;													// Y-позиция нажатия на мышь
	float startPositionTextTransformY = 0;											// Y-позиция компонента UILabel
	bool frozen = false;															// окно заморожено (нельзя передвигать текст)
	
	/// <summary>
	/// Закрытие окна
	/// </summary>
	public void Close()
	{
		UIUtils.SetActive(gameObject, false);
		UIUtils.SetActive(settings, true);
		
		// textTransform is set on the first Update, so Close before any Update throws here.
		textTransform.localPosition = Vector3.zero;
		
		isMoving = false;
		startPositionMouseY = 0;
		startPositionTextTransformY = 0;
		
		// The coroutine is stopped by its name, so the method must stay named "pause".
		StopCoroutine("pause");
		frozen = false;
		isMoving = false;
	}
	
	/// <summary>
	/// Начать передвигать текст
	/// </summary>
	public void StartMovie()
	{
		isMoving = true;
		
		startPositionMouseY = Input.mousePosition.y;
		startPositionTextTransformY = textTransform.localPosition.y;
		
		StopCoroutine("pause");
	}
	
	/// <summary>
	/// Завершить перетаскивание
	/// </summary>
	public void EndMovie()
	{
		isMoving = false;
		
		StartCoroutine("pause");
	}

	/// <summary>
	/// Задержка после окончания перетаскивания текста
	/// </summary>
	/// <returns></returns>
	IEnumerator pause()
	{
		frozen = true;
		
		yield return new WaitForSeconds( waitAfterMovieng );

		frozen = false;
	}

	
	public void Update()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Close();
			return;
		}
		
		// After a drag the text stays still for waitAfterMovieng seconds unless a new drag starts.
		if (frozen && !isMoving)
			return;
		
		if (textTransform == null)
		{
			textTransform = text.transform;
			
			screenSize = UIUtils.GetScreenSize();
		}
		
		if (isMoving)
		{
			var currentY = startPositionTextTransformY + (Input.mousePosition.y - startPositionMouseY);
			
			// Dragging cannot move the text below its start position at 0.
			if (currentY > 0)
			{
				textTransform.localPosition = new Vector3(0, currentY);
			}
		}
		else
		{
			// Auto-scroll moves scrollSpeed units per frame, so the speed depends on frame rate.
			textTransform.localPosition += new Vector3(0, scrollSpeed);
		}
		


		// The window closes once the text has scrolled past its own height plus the screen height.
		if (textTransform.localPosition.y > text.height + screenSize.y)
		{
			Close();
		}
	}
}
