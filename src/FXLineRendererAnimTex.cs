using UnityEngine;

public class FXLineRendererAnimTex : MonoBehaviour {
	
	
	Renderer r;
	
	[SerializeField] // сколько кадров по горизонтали
	int uvAnimationTileX = 8;
	[SerializeField] // сколько кадров по вертикали
	int uvAnimationTileY = 8;
	
	[SerializeField]	
	int FrameMove;
	[SerializeField]
	bool LoopAnimation = true;
	[SerializeField]
	bool useRandomFrame = false;
	int index; // текущий кадр анимации
	bool StopAnimation = false;
	[SerializeField]
	string NameMat = "_MainTex";
	[SerializeField]
	float framePerSecond = 30.0f;
	float LocalTime = 0.0f;
	float FrameTime = 0.0f;// время заказанное на 1 кадр анимации.
	
	void OnEnable()
	{
		StopAnimation = false;
		index = 0;
	}
	
	void SetTextureParam()
	{   // смещение картинки на один кадр
		// One frame covers 1/X by 1/Y of the texture. For an 8x8 sheet that is 0.125 by 0.125.
		Vector2 textureOffset = new Vector2 ( 1.0f/uvAnimationTileX, 1.0f/uvAnimationTileY);
		float moveX = (index % uvAnimationTileX);
		// Rows are counted from the top, because UV y runs upward. For example, index 9 on an 8x8
		// sheet gives column 1, row 1, and offset (0.125, 0.75).
		float moveY = (int)(index / uvAnimationTileX);
		// высчитывание смещения
		Vector2 test = new Vector2( moveX*textureOffset.x, 1.0f - textureOffset.y - moveY*textureOffset.y);
		
		// присоединяем параметры к материалу.
		r.material.SetTextureOffset (NameMat, test);
		r.material.SetTextureScale	(NameMat, textureOffset);
	}
	
	// Use this for initialization
	void Start () 
	{
		r = GetComponent<Renderer>();
		if(useRandomFrame)
		{
			index = Random.Range(0,uvAnimationTileX*uvAnimationTileY);
		}
		else
		{
			index = 0;
		}
		FrameTime = 1.0f/framePerSecond;
		
		SetTextureParam();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(StopAnimation) 
			return;
		
		// выбираем время кадра
		LocalTime += Time.deltaTime;
		
		// The leftover time is dropped instead of carried over, so the real frame rate runs
		// slightly below framePerSecond.
		if(LocalTime < FrameTime) 
			return;
		else
			LocalTime = 0.0f;
		
		
		if(useRandomFrame == false)
		{
			index ++;
			index = index  % ( uvAnimationTileX * uvAnimationTileY );
			
		}
		else
		{
			index = Random.Range(0,uvAnimationTileX*uvAnimationTileY);		
		}
		// устанавливаем настройки материалу
		SetTextureParam();
		// A non-looping animation stops once it reaches the last cell. In random mode it stops
		// when the random pick happens to be the last cell.
		if(index == uvAnimationTileX * uvAnimationTileY - 1 && LoopAnimation == false)
		{
			StopAnimation = true;
			return;
		}
	}
}
