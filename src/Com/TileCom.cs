/*
 * Animates one tray tile and reports its progress to the level component. Init takes a button from
 * the main component and sets its icon and start position. SetHierarchy sets the draw order and,
 * when the target slot changes, tweens the button there. When the tween ends, MSG_OnMoveEnd is
 * sent with the food name, and OnClear plays the clear transition before sending MSG_OnClearEnd.
 * LevelCom reads is_move and is_clear to tell settled, moving and clearing tiles apart.
 */
using ELNEVAN.TripleMatchingLegend.Config;
using FairyGUI;
using Mirage.Msg;
using Mirage.Unity.Entity;
using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend.Com
{
	internal class TileCom : IGameCom
	{
		public GameEntity entity;

		public GButton btn;

		/// <summary>
		/// Transition "t0", played by OnClear as the clear animation and reversed on destroy.
		/// </summary>
		public Transition trans;

		/// <summary>
		/// food name
		/// </summary>
		public string food_name;

		/// <summary>
		/// 是否正在消除
		/// </summary>
		public bool is_clear;
		/// <summary>
		/// 属于哪一层
		/// </summary>
		public int tier;
		/// <summary>
		/// 在下标的index是那个
		/// </summary>
		public int index;

		/// <summary>
		/// 最终移动的节点
		/// </summary>
		private Vector2 end;

		/// <summary>
		/// 是否可用
		/// </summary>
		public bool is_usable = true;

		private GGraph trail;

		private GGraph eliminate;

		/// <summary>
		/// True while a tween is running. Set back to false in OnMoveEnd.
		/// </summary>
		public bool is_move;

		public void OnInit(GameEntity entity)
		{
			this.entity = entity;
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public void Init(int tier, int index, string food_name, Vector2 pos)
		{
			GameMainCom com = (GameMainCom)ScriptConst.Game.MainCom;
			// is_usable stays false until the first move ends. That makes the flight from the
			// board slow, with a trail, while later moves inside the tray are fast.
			is_usable = false;
			is_clear = false;
			btn = com.GetMoveItem();
			trans = btn.GetTransition("t0");
			this.tier = tier;
			this.index = index;
			this.food_name = food_name;

			btn.icon = food_name;
			btn.scale = Vector3.one;
			btn.position = pos;
			btn.visible = true;
			trail = btn.GetChild("effect_trail").asGraph;
			eliminate = btn.GetChild("effect_eliminate").asGraph;
		}

		public void Move()
		{
			if (btn == null)
			{
				return;
			}

			if (is_clear == false)
			{
				eliminate.visible = false;
			}

			//非空才移动
			is_move = true; 
			// Killing the running tween lets a new target replace a move that is still in flight.
			GTween.Kill(btn);

			if (is_usable == false)
			{
				trail.visible = true;
				float time = 0.3f;
				GTween.To(btn.xy, end, time).SetTarget(btn).OnUpdate((GTweener tweener) =>
				{
					btn.position = tweener.value.vec2;

				}).SetEase(EaseType.QuadInOut).OnComplete(OnMoveEnd);
			}
			else
			{
				trail.visible = false;
				float time = 0.1f;
				GTween.To(btn.xy, end, time).SetTarget(btn).OnUpdate((GTweener tweener) =>
				{
					btn.position = tweener.value.vec2;

				}).SetEase(EaseType.QuadInOut).OnComplete(OnMoveEnd);
			}
		}

		/// <summary>
		/// 移动结束
		/// </summary>
		private void OnMoveEnd()
		{
			is_move = false;
			// Marks the tile usable, so its later moves take the fast 0.1 s path.
			is_usable = true;
			GameMainCom mainCom = (GameMainCom)ScriptConst.Game.GetCom(typeof(GameMainCom));
			mainCom.levelCom.Entity.SendMsg(new MsgData(MsgConfig.MSG_OnMoveEnd).SetData("food_name", food_name));
			btn.GetTransition("t1").Play();
		}

		/// <summary>
		/// 是否清除
		/// </summary>
		public void OnClear()
		{
			// is_clear is set before the transition starts, so LevelCom stops treating the tile as
			// settled straight away.
			is_clear = true;
			eliminate.visible = true;
			trans.Play(OnClearEnd);
		}

		private void OnClearEnd()
		{
			eliminate.visible = false;
			GameMainCom mainCom = (GameMainCom)ScriptConst.Game.GetCom(typeof(GameMainCom));
			mainCom.levelCom.Entity.SendMsg(new MsgData(MsgConfig.MSG_OnClearEnd).SetData("food_name", food_name));
		}

		/// <summary>
		/// 销毁调用的方法
		/// </summary>
		public void Destroy()
		{
			// Destroys through the owning entity, not just this component.
			entity.Destroy();
		}

		/// <summary>
		/// 销毁
		/// </summary>
		public void OnDestroy()
		{
			// Returns early once entity has been cleared, so repeat calls do nothing.
			if (entity == null)
			{
				return;
			}
			if (btn != null)
			{
				btn.visible = false;
			}
			if (trans != null)
			{
				trans.Stop();
				trans.PlayReverse();
			}
			entity = null;
		}

		public void SetHierarchy(int order, Vector2 vector2)
		{
			btn.sortingOrder = order;
			// A tile whose slot hasn't changed keeps its tween running and only gets the new draw
			// order.
			if (vector2 != end)
			{
				end = vector2;
				//移动
				Move();
			}
		}
	}
}
