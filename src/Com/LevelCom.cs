/*
 * Runs one level of a stack-and-match board. Init loads the level's map data, gives the active
 * slots food icons in groups of three, then shuffles those icons across the active slots.
 * SetActivity hides a tapped board slot and adds a TileCom to the select_tilecom tray, next to
 * tiles of the same food. Each TileCom reports back through MSG_OnMoveEnd and MSG_OnClearEnd on
 * this component's entity. A move end either starts clearing three matching tiles or opens the
 * fail page, and a clear end removes those tiles and checks for a win. Undo, VideoUndo and Prompt
 * edit the same board arrays and tray.
 */
using ELNEVAN.TripleMatchingLegend.Config;
using ELNEVAN.TripleMatchingLegend.UI;
using ELNEVAN.TripleMatchingLegend.Utils;
using FairyGUI;
using Mirage.Msg;
using Mirage.Sys;
using Mirage.Unity.Core;
using Mirage.Unity.Entity;
using Nuts.PPA.Com.AppLovin;
using System;
using System.Collections;
using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend.Com
{
	internal class LevelCom : IGameCom
	{
		/// <summary>
		/// 胜利？
		/// </summary>
		private bool isWin = true;

		/// <summary>
		/// 选中的节点
		/// </summary>
		private ArrayList select_tilecom = new ArrayList();

		/// <summary>
		/// Set in OnInit and nulled in OnDestroy. TileCom sends its messages to this entity through
		/// the main component's levelCom.
		/// </summary>
		private GameEntity entity;

		/// <summary>
		/// 当前关卡的数据
		/// </summary>
		private TCMapData cur_level_data;

		/// <summary>
		/// Main component that supplies the board position of a tapped item and the target position
		/// of each tray slot.
		/// </summary>
		private GameMainCom com;

		/// <summary>
		/// 当前关卡
		/// </summary>
		private int level;

		/// <summary>
		/// Filled from the server data after the highest-level update, then broadcast with
		/// OnLevelMoney.
		/// </summary>
		private string levelMoney = "";

		/// <summary>
		/// Board coordinate pair, used only to build RandomItem's list of active slots.
		/// </summary>
		public class ItemFood
		{
			public int tier;
			public int index;
		}

		/// <summary>
		/// 撤销操作的次数
		/// </summary>
		private int undo_num = 1;

		/// <summary>
		/// Item URL of a "tile" image picked at random in Init.
		/// </summary>
		public string bg_string = string.Empty;

		/// <summary>
		/// 当前选择的名字
		/// </summary>
		private string cur_name = string.Empty;
		public GameEntity Entity => entity;

		/// <summary>
		/// 销毁
		/// </summary>
		public void OnDestroy()
		{
			// Returns early when entity is already null, so a second call does nothing.
			if (entity == null)
			{
				return;
			}
			cur_level_data = null;
			if (select_tilecom != null)
			{
				// Each tray tile is destroyed before the list reference is dropped.
				for (int i = 0; i < select_tilecom.Count; i++)
				{
					TileCom tilecom = (TileCom)select_tilecom[i];
					tilecom.Destroy();
				}
			}
			select_tilecom = null;
			// Removes the same handlers that OnInit added.
			entity.RemoveListener(MsgConfig.MSG_OnMoveEnd, OnMoveEnd);
			entity.RemoveListener(MsgConfig.MSG_OnClearEnd, OnClearEnd);
			entity = null;
		}

		/// <summary>
		/// 初始化
		/// </summary>
		public void OnInit(GameEntity entity)
		{
			this.entity = entity;
			com = (GameMainCom)ScriptConst.Game.MainCom;
			// TileCom sends these messages when a tile's tween or its clear transition finishes.
			entity.AddListener(MsgConfig.MSG_OnMoveEnd, OnMoveEnd);
			entity.AddListener(MsgConfig.MSG_OnClearEnd, OnClearEnd);
		}

		/// <summary>
		/// 初始化参数
		/// </summary>
		public void Init(int level)
		{
			// The integer overload of Random.Range excludes its maximum, so index runs from 1 to
			// TileNum.
			int index = UnityEngine.Random.Range(1, ScriptConst.TileNum + 1);
			bg_string = UIPackage.GetItemURL(ScriptConst.UIPackageName, "tile" + index.ToString());
			
			this.level = level;
			// Resets the undo price multiplier, so the first undo of each level costs one
			// UndoOperationGold.
			undo_num = 1;
			//读取当前的游戏配置
			cur_level_data = DataUtils.ReadMapDataJson(level);
			CreateScene();
		}

		/// <summary>
		/// 创建场景
		/// </summary>
		private void CreateScene()
		{
			// Cleared here so ShowWinPage can show the win page once for this level.
			isWin = false;
			// The icons must be assigned before RandomItem runs, because RandomItem only swaps
			// names that are already written.
			RandomInitFoodName();
			RandomItem();
			ScriptConst.Game.SendMsg(MsgConfig.MSG_OnRefreshMapActivity);
			
		}

		/// <summary>
		/// 随机数初始化food name
		/// </summary>
		private void RandomInitFoodName()
		{
			int count = 0;
			string food_name = string.Empty;
			// start_num is how many different foods the level uses, and it grows with the level.
			// The integer Random.Range excludes its maximum, so levels 61–100 get 8 or 9, and
			// levels 1–2 keep 5.
			int start_num = 5;
			if (level > 1000)
			{
				start_num = UnityEngine.Random.Range(11, 12 + 1);
			}
			else if (level > 200)
			{
				start_num = UnityEngine.Random.Range(10, 12 + 1);
			}
			else if (level > 100)
			{
				start_num = UnityEngine.Random.Range(9, 11 + 1);
			}
			else if (level > 60)
			{
				start_num = UnityEngine.Random.Range(8, 9 + 1);
			}
			else if (level > 2)
			{
				start_num = UnityEngine.Random.Range(7, 9 + 1);
			}


			// num is the offset of the first item image. It is clamped so that num + start_num
			// never exceeds ItemNum, which keeps every "item" index within 1..ItemNum.
			int num = UnityEngine.Random.Range(0, ScriptConst.ItemNum);
			if (num + start_num > ScriptConst.ItemNum)
			{
				num = ScriptConst.ItemNum - start_num;
			}

			int len = 0;
			for (int i = 0; i < cur_level_data.TripleMatchingLegend.Count; i++)
			{
				TCItem citem = cur_level_data.GetItem(i);
				for (int j = 0; j < citem.x_y_activate.Length; j++)
				{
					if (citem.x_y_activate[j])
					{
						// A new food is chosen on every third active slot, so runs of three
						// consecutive active slots share a name. len counts 1..start_num-1 and
						// then wraps to 0. With start_num 7, the first six groups use item num+2
						// to num+7, the seventh uses num+1, and the cycle repeats.
						if (count % 3 == 0)
						{
							len++;
							if (len >= start_num)
							{
								len = 0;
							}
							int index = num + len + 1;
							food_name = UIPackage.GetItemURL(ScriptConst.UIPackageName, "item" + index.ToString());
						}
						citem.food_name[j] = food_name;
						count++;
					}
					else
					{
						// Inactive slots get an empty name.
						citem.food_name[j] = string.Empty;
					}
				}
			}
		}

		/// <summary>
		/// 是否胜利
		/// </summary>
		private bool IsVictory()
		{
			// A win needs an empty tray and no active slot left on any tier.
			if (select_tilecom.Count > 0)
			{
				return false;
			}

			for (int i = 0; i < cur_level_data.TripleMatchingLegend.Count; i++)
			{
				TCItem item = cur_level_data.GetItem(i);
				for (int j = 0; j < item.x_y_activate.Length; j++)
				{
					if (item.x_y_activate[j])
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 添加选中的道具
		/// </summary>
		public void AddSelectItem(int tier, int index, string food_name)
		{
			// Looks for the first position where the tray holds this food and the next tile does
			// not, and inserts the new tile right after it. For tray [A,A,B], adding A checks i=1
			// (A then B) and gives [A,A,A,B]. When no such pair exists, the tile is appended.
			for (int i = 0; i < select_tilecom.Count; i++)
			{
				if (i + 1 >= select_tilecom.Count)
				{
					break;
				}
				TileCom tilecom = (TileCom)select_tilecom[i];
				TileCom tilecom1 = (TileCom)select_tilecom[i + 1];

				string name = tilecom.food_name;
				string name1 = tilecom1.food_name;

				if (name == food_name && name1 != food_name)
				{
					AddTileCom(tier, index, food_name, i);
					return;
				}
			}
			AddTileCom(tier, index, food_name);
		}

		/// <summary>
		/// 能否点击
		/// </summary>
		public bool JudgeCan()
		{
			// The tray holds at most seven tiles, so taps are allowed only while it has fewer.
			if (select_tilecom.Count < 7)
			{
				return true;
			}
			return false;
		}

		private void OnMoveEnd(MsgData obj)
		{
			string food_name = obj.GetString("food_name");

			// VictoryRemove returns the first idle tile of this food, but only when at least three
			// idle ones exist.
			int remove_index = VictoryRemove(food_name);
			//添加进去胜利，并且播放动画
			if ((cur_name != food_name) && remove_index >= 0)
			{
				// cur_name holds the food being cleared. It goes back to empty once three tiles
				// have been marked.
				cur_name = food_name;
				int count = 0;
				for (int i = 0; i < select_tilecom.Count; i++)
				{
					TileCom tilecom = (TileCom)select_tilecom[i];
					// Tiles that are still moving or already clearing are skipped, so only settled
					// tiles are matched.
					if (tilecom.is_move == false && tilecom.is_clear == false)
					{
						string name = tilecom.food_name;

						if (food_name == name)
						{
							count++;
							//消除频率在弹出来的过程中
							RemoveTileCom(i);
						}
						if (count == 3)
						{
							cur_name = string.Empty;
							break;
						}
					}
				}
			}
			//添加进去失败,并且道具不能继续点了弹出失败的面板
			else
			{
				// With no match to clear, the fail page opens when all seven tray tiles are
				// settled and no clear is pending.
				int len = 0;
				for (int i = 0; i < select_tilecom.Count; i++)
				{
					TileCom tilecom = (TileCom)select_tilecom[i];
					if (tilecom.is_move == false && tilecom.is_clear == false)
					{
						len++;
					}
				}
				if ((len == 7) && cur_name == string.Empty)
				{
					ScriptConst.UIM.Open(new FailPage(), true);
				}
			}
		}

		/// <summary>
		/// 消除结束
		/// </summary>
		private void OnClearEnd(MsgData obj)
		{
			string food_name = obj.GetString("food_name");

			// Each clearing tile sends its own clear-end message. The first one removes three
			// tiles. Later messages for that food find no clearing tile, unless another group of
			// the same food is clearing, and then do nothing.
			int index = VictoryClear(food_name);
			if (index >= 0)
			{
				// Removes at the same index three times, because each removal shifts the next tile
				// into that place. AddSelectItem keeps same-food tiles next to each other.
				for (int i = 0; i < 3; i++)
				{
					ClearTileCom(index);
				}

				ShowWinPage();
			}
		}

		/// <summary>
		/// 显示成功页面
		/// </summary>
		public void ShowWinPage()
		{
			// isWin stops the win flow from running twice.
			if (!isWin && IsVictory())
			{
				// When both the current and the previous energy are -1, the energy purchase page
				// opens in place of the win page.
				if (ScriptConst.User.UserData.Energy == -1 && ScriptConst.User.LastEnergy == -1)
				{
					ScriptConst.UIM.Open(new EnergyBuyPage(), true);
				}
				else
				{
					isWin = true;
					MirageEngine.DelayInvoke(0.5f, () =>
					{
						ScriptConst.UIM.Open(new WinPage(), true);

						//看广告
						if (ScriptConst.User.UserData.Level > 3)
						{
							((InterADCom)ScriptConst.ADEntity.GetOrNewCom(typeof(InterADCom)))
							.Play((bool r) =>
							{
								Log.Debug("【LevelCom】Play inter AD : " + r);
								GameServerUtils.OnChangeHighestLevel(level, () =>
								{
									levelMoney = GameServerUtils.ServerData.currentLevelMoney;
									ScriptConst.Game.SendMsg(new MsgData(MsgConfig.OnLevelMoney).SetData("money", levelMoney));
								});
								if (!r)
								{
									PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("ad_fail"));

									((GameListenerCom)ScriptConst.Game.GetCom(typeof(GameListenerCom))).SendLog_Play_Fail(this, 2);
								}
							});
						}
						else
						{
							GameServerUtils.OnChangeHighestLevel(level, () =>
							{
								levelMoney = GameServerUtils.ServerData.currentLevelMoney;
								ScriptConst.Game.SendMsg(new MsgData(MsgConfig.OnLevelMoney).SetData("money", levelMoney));
							});
						}
					});
				}
			}
		}

		/// <summary>
		/// 判断是否胜利
		/// </summary>
		private int VictoryRemove(string food_name)
		{
			// For tray [A idle, A moving, A, A], the moving tile is skipped, the count is 3 and
			// index 0 is returned. With fewer than three matches the result is -1.
			int count = 0;
			int index = -1;
			for (int i = 0; i < select_tilecom.Count; i++)
			{
				TileCom tilecom = (TileCom)select_tilecom[i];
				if (tilecom.is_move == false && tilecom.is_clear == false)
				{
					string name = tilecom.food_name;
					if (index == -1 && food_name == name)
					{
						index = i;
					}

					if (food_name == name)
					{
						count++;
					}
				}
			}

			if (count < 3)
			{
				index = -1;
			}

			return index;
		}

		/// <summary>
		/// 能否消除
		/// </summary>
		private int VictoryClear(string food_name)
		{
			// Returns the first tile with this food that is already in its clear animation.
			for (int i = 0; i < select_tilecom.Count; i++)
			{
				TileCom tilecom = (TileCom)select_tilecom[i];

				if (tilecom.is_clear)
				{
					string name = tilecom.food_name;

					if (food_name == name)
					{
						return i;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 随机筛选 数据
		/// </summary>
		public void RandomItem()
		{
			// Collects the coordinates of every active slot. Only their names move, and the active
			// flags stay where they are.
			ArrayList arlist = new ArrayList();

			for (int i = 0; i < cur_level_data.TripleMatchingLegend.Count; i++)
			{
				TCItem item = cur_level_data.GetItem(i);
				for (int j = 0; j < item.x_y_activate.Length; j++)
				{
					if (item.x_y_activate[j])
					{
						ItemFood itemfood = new ItemFood();
						itemfood.tier = i;
						itemfood.index = j;
						arlist.Add(itemfood);
					}
				}
			}

			// Swaps each listed slot's name with that of a randomly chosen slot from the whole
			// list.
			for (int i = 0; i < arlist.Count; i++)
			{
				int index = UnityEngine.Random.Range(0, arlist.Count);
				ItemFood if1 = (ItemFood)arlist[index];
				ItemFood if2 = (ItemFood)arlist[i];


				string temp = cur_level_data.GetItem(if1.tier).food_name[if1.index];
				cur_level_data.GetItem(if1.tier).food_name[if1.index] = cur_level_data.GetItem(if2.tier).food_name[if2.index];
				cur_level_data.GetItem(if2.tier).food_name[if2.index] = temp;
			}
		}

		/// <summary>
		/// 设置点击过 index下标
		/// </summary>
		public void SetActivity(int tier, int index)
		{
			TCItem item = cur_level_data.GetItem(tier);

			// The message uses the keys "index" and "tire". Listeners read the tier under "tire".
			item.x_y_activate[index] = false;
			//发送消息：数据刷新
			ScriptConst.Game.SendMsg(new MsgData(MsgConfig.MSG_OnSetMapItem).SetData("index", index).SetData("tire", tier));


			AddSelectItem(tier, index, item.food_name[index]);
		}

		/// <summary>
		/// 通过下标获取food name
		/// </summary>
		public string GetFoodName(int tier, int index)
		{
			return cur_level_data.GetItem(tier).food_name[index];
		}

		/// <summary>
		/// 获取当前key的大小
		/// </summary>
		public Vector2Int GetMaxXYByTier(int tier)
		{
			// Each tier is one cell narrower and one shorter than the tier below, so tier t is
			// (Maxx - t) by (Maxy - t).
			int x = ScriptConst.Maxx - tier;
			int y = ScriptConst.Maxy - tier;
			return new Vector2Int(x, y);
		}

		/// <summary>
		/// 获取数据点击状态
		/// </summary>
		public bool GetVisible(int tier, int index)
		{
			// Returns false when no level is loaded, or when the index is out of range, including
			// the -1 that GetIndexByXY returns.
			if (cur_level_data == null)
			{
				return false;
			}
			TCItem item = cur_level_data.GetItem(tier);
			if ((index >= item.x_y_activate.Length) || (index < 0))
			{
				return false;
			}
			return item.x_y_activate[index];
		}

		/// <summary>
		/// 通过下标获取能否点击的状态
		/// </summary>
		public bool GetTouchable(int tier, int index)
		{
			// Tier 4 has no tier above it, so it can always be touched.
			if (tier == 4)
			{
				return true;
			}
			Vector2Int curXY = GetXYByIndex(tier, index);
			int X = 0;
			// For each higher tier i, the offset X = i - tier decides which cells can cover this
			// one. Any visible covering cell makes the tile untouchable.
			for (int i = tier + 1; i < 5; i++)
			{
				
				Vector2Int v = GetMaxXYByTier(i);
				X = i - tier;
				// Even offset: one cell at (x - X/2, y - X/2). For a tier 0 cell at (3,2), tier 2
				// checks (2,1).
				if (X % 2 == 0)
				{
					int M = X / 2;
					int S = curXY.x - M;
					int S1 = curXY.y - M;
					//左上角
					if (S >= 0 && S1 >= 0 && S < v.x && S1 < v.y)
					{
						int I = GetIndexByXY(i, S, S1);
						if (GetVisible(i, I))
						{
							return false;
						}
					}
				}
				else
				{
					// Odd offset: four cells around (x - M, y - M), with M = X/2 in integer
					// division. For a tier 0 cell at (3,2), tier 1 has M=0 and checks (3,2),
					// (2,2), (3,1) and (2,1).
					int M = X / 2;
					int S = curXY.x - M;
					int S1 = curXY.y - M;
					//中间
					if (S >= 0 && S1 >= 0 && S < v.x && S1 < v.y)
					{
						int I = GetIndexByXY(i, S, S1);
						if (GetVisible(i, I))
						{
							return false;
						}
					}
					//左边
					int SS = S - 1;
					int SS1 = S1;
					if (SS >= 0 && SS1 >= 0 && SS < v.x && SS1 < v.y)
					{
						int I = GetIndexByXY(i, SS, SS1);
						if (GetVisible(i, I))
						{
							return false;
						}
					}
					//右边
					int SSS = S;
					int SSS1 = S1 - 1;
					if (SSS >= 0 && SSS1 >= 0 && SSS < v.x && SSS1 < v.y)
					{
						int I = GetIndexByXY(i, SSS, SSS1);
						if (GetVisible(i, I))
						{
							return false;
						}
					}
					int SSSS = S - 1;
					int SSSS1 = S1 - 1;
					if (SSSS >= 0 && SSSS1 >= 0 && SSSS < v.x && SSSS1 < v.y)
					{
						int I = GetIndexByXY(i, SSSS, SSSS1);
						if (GetVisible(i, I))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 通key的X，Y获取数组的下标
		/// </summary>
		public int GetIndexByXY(int tier, int x, int y)
		{
			// Row-major index. With a row width of 6, (2,3) gives 2 + 3*6 = 20. Coordinates at or
			// past the width or height give -1, while negative ones are left to the callers'
			// bounds checks.
			int new_maxX = ScriptConst.Maxx - tier;
			int new_maxY = ScriptConst.Maxy - tier;
			if (x >= new_maxX || y >= new_maxY)
			{
				return -1;
			}
			return x + y * new_maxX;
		}

		/// <summary>
		/// 获取下标取 X，Y
		/// </summary>
		public Vector2Int GetXYByIndex(int tier, int index)
		{
			//横着最大的数量
			int new_maxx = ScriptConst.Maxx - tier;
			// Inverse of GetIndexByXY. With width 6, index 20 gives (20 % 6, 20 / 6) = (2,3).
			int y = index / new_maxx;
			return new Vector2Int(index % new_maxx, y);
		}

		/// <summary>
		/// 撤销操作
		/// </summary>
		public bool Undo()
		{
			if (select_tilecom.Count <= 0)
			{
				PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("no_need_undo"));
				return false;
			}
			//扣钱，并且能够撤销
			if (ScriptConst.User.ChangeGold(-undo_num * ScriptConst.InitData.UndoOperationGold, false))
			{
				TileCom tile = (TileCom)select_tilecom[select_tilecom.Count - 1];

				// A tile that is already clearing can't be undone, so the charge is refunded.
				if (tile.is_clear)
				{
					ScriptConst.User.ChangeGold(undo_num * ScriptConst.InitData.UndoOperationGold, false);
					return false;
				}

				PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("cost_coin", new object[] { undo_num * ScriptConst.InitData.UndoOperationGold }));
				undo_num++;

				// Puts the tile back on the board with its name, broadcasts the change, then
				// removes the last tray tile.
				cur_level_data.GetItem(tile.tier).x_y_activate[tile.index] = true;
				cur_level_data.GetItem(tile.tier).food_name[tile.index] = tile.food_name;

				//发送消息：数据刷新
				ScriptConst.Game.SendMsg(new MsgData(MsgConfig.MSG_OnSetMapItem).SetData("index", tile.index).SetData("tire", tile.tier));
				ClearTileCom(select_tilecom.Count - 1);

				return true;
			}
			else
			{
				// Not enough gold: the coin purchase page opens with the current undo price.
				ScriptConst.UIM.Open(new CoinBuyPage(undo_num * ScriptConst.InitData.UndoOperationGold), true);
				return false;
			}
		}

		public void VideoUndo()
		{
			// Same board restore as Undo, but with no charge, no check for a clearing tile and no
			// change to undo_num. The tray must not be empty.
			TileCom tile = (TileCom)select_tilecom[select_tilecom.Count - 1];

			cur_level_data.GetItem(tile.tier).x_y_activate[tile.index] = true;
			cur_level_data.GetItem(tile.tier).food_name[tile.index] = tile.food_name;

			//发送消息：数据刷新
			ScriptConst.Game.SendMsg(new MsgData(MsgConfig.MSG_OnSetMapItem).SetData("index", tile.index).SetData("tire", tile.tier));
			ClearTileCom(select_tilecom.Count - 1);
		}

		/// <summary>
		/// 提示
		/// </summary>
		public bool Prompt()
		{
			// prompt_num counts tiles of the target food that are already in the tray or were just
			// tapped.
			int prompt_num = 0;
			string name = string.Empty;

			//是否有选中的item
			if (select_tilecom.Count <= 0)
			{
				// With an empty tray, the first active slot found from tier 4 down is tapped and
				// becomes the target.
				for (int i = 4; i >= 0; i--) //优先选择底层的图片
				{
					TCItem item = cur_level_data.GetItem(i);
					for (int j = 0; j < item.x_y_activate.Length; j++)
					{
						if (item.x_y_activate[j])
						{
							name = item.food_name[j];
							prompt_num++;

							SetActivity(i, j);
							break;
						}
					}
					if (prompt_num != 0)
					{
						break;
					}
				}
			}
			else
			{
				string pp_name = string.Empty;
				prompt_num = 0;
				// Scans runs of equal names up to the first clearing tile. Full triples reset the
				// count. The first run of two wins; otherwise the last run of one or two is kept.
				// For [A,B,B,C] the target is B with count 2, and for [A,C] it is C with count 1.
				for (int i = 0; i < select_tilecom.Count; i++)
				{
					TileCom tile = (TileCom)select_tilecom[i];
					if (tile.is_clear)
					{
						break;
					}
					string p_name = tile.food_name;
					if (pp_name != p_name)
					{
						if (prompt_num == 2)
						{
							name = pp_name;
							break;
						}
						prompt_num = 1;
						pp_name = p_name;
						name = p_name;
					}
					else
					{
						prompt_num++;
						if (prompt_num == 3)
						{
							pp_name = string.Empty;
							prompt_num = 0;
						}
					}
				}

				//待选择的
				if (prompt_num == 0)
				{
					for (int i = 4; i >= 0; i--) //优先选择底层的图片
					{
						TCItem item = cur_level_data.GetItem(i);
						for (int j = 0; j < item.x_y_activate.Length; j++)
						{
							if (item.x_y_activate[j])
							{
								name = item.food_name[j];
								prompt_num++;

								SetActivity(i, j);
								break;
							}
						}
						if (prompt_num != 0)
						{
							break;
						}
					}
				}
			}

			//超过超过杯子的数量，就是失败
			if (select_tilecom.Count + 3 - prompt_num > 7)
			{
				return false;
			}

			
			// Taps active slots with the target name from tier 4 downward, without checking
			// GetTouchable, and stops as soon as the count reaches three.
			for (int i = 4; i >= 0; i--)
			{
				TCItem item = cur_level_data.GetItem(i);
				for (int j = 0; j < item.x_y_activate.Length; j++)
				{
					if (item.x_y_activate[j] && item.food_name[j] == name)
					{
						//点击
						prompt_num++;
						SetActivity(i, j);
						//成功后，不做其他的提示了
						if (prompt_num == 3)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// 设置tilecom的visable
		/// </summary>
		private void RefreshTileComHierarchy()
		{
			// Gives every tray tile its list position as draw order and target slot. After an
			// insert or a removal, the later tiles slide to their new places.
			for (int i = 0; i < select_tilecom.Count; i++)
			{
				TileCom tilecom = (TileCom)select_tilecom[i];
				Vector2 vector2 = com.GetSeleItemPosition(i);
				tilecom.SetHierarchy(i, vector2);
			}
		}

		/// <summary>
		/// 添加节点
		/// </summary>
		private void AddTileCom(int tier, int index, string food_name, int insert_index = -1)
		{
			// Each tray tile gets its own GameEntity. Its start position is the board item keyed
			// "tier_index".
			TileCom tilecom = (TileCom)new GameEntity().NewCom(typeof(TileCom));

			//获取当前的X，Y
			Vector2 vector2 = com.GetItemPosition(tier.ToString() + "_" + index.ToString());
			//初始化数据
			tilecom.Init(tier, index, food_name, vector2);
			//是否插入
			if (insert_index == -1)
			{
				select_tilecom.Add(tilecom);
			}
			else
			{
				// Inserts directly after the matched tile, at insert_index + 1.
				select_tilecom.Insert(insert_index + 1, tilecom);
			}

			//设置tilecom视角
			RefreshTileComHierarchy();
		}

		/// <summary>
		/// 删除节点
		/// </summary>
		private void RemoveTileCom(int index)
		{
			TileCom tilecom = (TileCom)select_tilecom[index];
			tilecom.OnClear();
		}
		/// <summary>
		/// 清除节点
		/// </summary>
		/// <param name="index">清除index小标的数据</param>
		private void ClearTileCom(int index)
		{
			// The tile is destroyed first, then removed from the list, and then the remaining
			// tiles are laid out again.
			TileCom tilecom = (TileCom)select_tilecom[index];
			tilecom.Destroy();
			select_tilecom.Remove(tilecom);
			RefreshTileComHierarchy();
		}
	}
}
