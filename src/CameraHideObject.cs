/*
 * Fades renderers that stand between the camera and objects tagged "Player", and restores them
 * once they no longer block the view. Each Update handles at most one player: Hit casts that
 * player's capsule toward the camera, and addMeshRenderer records each blocking renderer's
 * original shader names and alphas in tmpbarriers. When a pass over all players ends,
 * UpdateVisible fades the renderers that are new in tmpbarriers and restores those in barriers
 * that were not hit again. The player list is then rebuilt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class CameraHideObject : MonoBehaviour
{

	/// <summary>
	/// Equality and hashing use the renderer alone, so the Except calls in UpdateVisible match
	/// entries from different cycles that share a renderer.
	/// </summary>
	class BarrierInfo
	{
		public int					lenght;			
		public string[]				shader;
		public float[]				alpha;
		public BarrierInfo(int lenght)
		{
			this.lenght = lenght;
			shader = new string[lenght];
			alpha= new float[lenght];
		}

		public Renderer renderer { get; set; }
		public override bool  Equals(object obj)
		{
			BarrierInfo info = obj as BarrierInfo;
			if (info == null)
				return false;
			return renderer.Equals(info.renderer);
		}

		public override int GetHashCode()
		{
			return renderer != null ? renderer.GetHashCode() : 0;
		}
		
	}



	class PlayerInfo
	{

		public Vector3			position;		
		public CapsuleCollider  collider;

		public PlayerInfo(Vector3 position, CapsuleCollider collider)
		{
			this.position = position;
			this.collider = collider;
		}
	}

	/// <summary>
	/// Players farther than this from the camera cast nothing, so whatever only they were hiding is
	/// restored at the end of the cycle.
	/// </summary>
	public float	maxHideDistance =	40.0f;
	[Tooltip("Прозрачность(канал альфа)")]
	public float	alpha    =			0.2f;
	/// <summary>
	/// While false, Update does nothing, so renderers already faded stay faded until this is turned
	/// back on.
	/// </summary>
	[Tooltip("Включить прозрачность для камеры")] 
	public bool		enable   =			true;
		
	
	PlayerInfo[]					players;
	/// <summary>
	/// Renderers currently faded, each with the shader names and alphas it had before fading.
	/// </summary>
	List<BarrierInfo>				barriers;
	List<BarrierInfo>				tmpbarriers;
	/// <summary>
	/// Index of the next player to cast for. Zero or below makes DoWork apply the finished cycle
	/// and rebuild the player list.
	/// </summary>
	int								count ;
	PlayerInfo						currentPlayer;
	Vector3							k1;
	Vector3							k2;
	Vector3							k3;
	Vector3							centr ;
	float							distance;
	Camera							mainCamera;

	void Awake()
	{
		mainCamera = GetComponent<Camera>();
	}

	void Start () 
	{
		barriers = new List<BarrierInfo>();
		tmpbarriers = new List<BarrierInfo>();
		GetPlayers();
	}
	
	void Update () 
	{
		if(!enable)
			return;

		DoWork();
	}
	
	
	void DoWork()
	{
		if (mainCamera == null)
			return;

		if (count <= 0)
		{
			count = 0;
			UpdateVisible();
			tmpbarriers = new List<BarrierInfo>();
			GetPlayers();
		}
		if (players.Length <= 0)
			return;
		
		// Example with two players: one frame refreshes and handles player 0, the next handles
		// player 1, the third resets here, and the fourth refreshes again, so visibility changes
		// every third frame.
		if(count > players.Length-1)
		{ 
			count = 0;
			return;
		}
		
		currentPlayer = players[count];
		Hit();
		count++;
	}
	
	void GetPlayers()
	{
		GameObject[] tempobj = GameObject.FindGameObjectsWithTag("Player");
		int lenght = tempobj.Length;
	

		players = new PlayerInfo[tempobj.Length];
		int i = 0;
		foreach(var p in tempobj)
		{
			CapsuleCollider c  =  p.GetComponent(typeof(CapsuleCollider)) as CapsuleCollider;
			// Positions are copied now, so every cast in a cycle uses where the players stood when
			// the cycle began.
			players[i++] = new PlayerInfo(p.transform.position, c);
		}

	}
	
	void Hit()
	{
		if (currentPlayer == null)
		{
			currentPlayer = null;
			// A missing player aborts the cycle; count -1 triggers a refresh on the next frame.
			count = -1;
			return;
		}
		if (currentPlayer.collider == null)
			return;

		if ((mainCamera.transform.position - currentPlayer.position).magnitude > maxHideDistance)
			return;

		// Точки в центре цилиндров у игрока(сверху и снизу)
		k1 = currentPlayer.position + currentPlayer.collider.center + new Vector3(0, currentPlayer.collider.radius, 0) 
			- currentPlayer.collider.transform.up * (currentPlayer.collider.height) *0.5f;
		// Example with world-up orientation, center (0,1,0), radius 0.5 and height 2: k1 is
		// position plus (0,0.5,0) and k2 is position plus (0,1.5,0), the centers of the capsule's
		// end spheres.
		k2 = currentPlayer.position + currentPlayer.collider.center - new Vector3(0, currentPlayer.collider.radius, 0) 
			+currentPlayer.collider.transform.up * (currentPlayer.collider.height) *0.5f;
		
		// Точка в центре сверху игрока
		k3  = currentPlayer.position + currentPlayer.collider.center;
		
		// Смещаем точку k3 на экран
		centr = mainCamera.WorldToScreenPoint(k3);

		// Вычисляем растояние до камеры
		distance = (k3 - ((Camera)GetComponent<Camera>()).ScreenToWorldPoint(new Vector3(centr.x, centr.y, 0))).magnitude - currentPlayer.collider.radius;
		
		// Получаем массив определеного слоя по которому мы можем поиграться
		RaycastHit[] hitx;
		// Only objects on the Default layer can be faded.
		int mask = 1 << LayerMask.NameToLayer("Default");
			hitx = Physics.CapsuleCastAll(k1, k2, currentPlayer.collider.radius, mainCamera.transform.position - k3, distance, mask);
		
		
		foreach(var hit in hitx)
		{ 

			CameraHideGroup g =  hit.transform.GetComponent<CameraHideGroup>();
			if(g != null)
			{
				foreach ( var _r in g.GetChildren())
    			{
    				addMeshRenderer(_r);
    			}
			}
			else
			{
			Renderer r =  hit.transform.GetComponent<Renderer>();
				addMeshRenderer(r);
			}
		}
	}

	void addMeshRenderer(Renderer rend)
	{
		if (rend != null)
		{
			if (rend.name.Contains("Cell"))
				return;
			// A renderer hit while checking several players is recorded only once per cycle.
			if (tmpbarriers.Find(x=>x.renderer == rend) == null)
			{
				int count = rend.materials.Length;
				BarrierInfo _tmp = new BarrierInfo(count);
				tmpbarriers.Add(_tmp);
				_tmp.renderer = rend;
				for (int i = 0; i < count; i++)
				{
					_tmp.shader[i] = rend.materials[i].shader.name;
					_tmp.alpha[i] = rend.materials[i].color.a;
				}
			}
		}
	}
	
	void UpdateVisible()
	{
		Shader replace = Shader.Find("Transparent/Diffuse");
		Color tempcolor ;
		float alphavalue;
		List<BarrierInfo> first =
			tmpbarriers.Except(barriers).ToList();
		foreach(var b in first)
		{ 
			if(b!=null)
			{
				for (int i = 0; i < b.lenght; i++)
				{
					b.renderer.materials[i].shader = replace;
					tempcolor = b.renderer.materials[i].color;
					alphavalue = tempcolor.a;
					tempcolor.a = alpha;
					b.renderer.materials[i].color = tempcolor;
				}
			}

			if (!barriers.Contains(b))
				barriers.Add(b);
		}
		
		
		List<BarrierInfo> second =
				barriers.Except(tmpbarriers).ToList();
		foreach (var b in second)
		{ if(b!=null && b.renderer != null)
			{
				for (int i = 0; i < b.lenght; i++)
				{
					replace = Shader.Find(b.shader[i]);
					b.renderer.materials[i].shader = replace;
					tempcolor = b.renderer.materials[i].color;
					tempcolor.a = b.alpha[i];
					b.renderer.materials[i].color = tempcolor;
				}
			}

				barriers.Remove(b);
		}

	}

}
