/*
 * Keeps the player's level, energy and gold. It loads them from ClientUtils string storage, and on
 * each change it writes the new value back and posts MSG_UserPropChange. While registered with
 * ObjectBus, energy regains one point each time the countdown of EnergyRecoverySpeed OnFrame calls
 * runs out. Each tick also stores a timestamp and the elapsed progress, so OfflineRecoverEnergy
 * can credit time spent away. The Check methods overwrite local values with
 * GameServerUtils.ServerData.
 */
using ELNEVAN.TripleMatchingLegend.Config;
using ELNEVAN.TripleMatchingLegend.Utils;
using Mirage.Msg;
using Mirage.Unity.Core;
using Mirage.Unity.Entity;
using Mirage.Unity.Utils;
using Mirage.Utils;
using System;
using UnityEngine;

namespace ELNEVAN.TripleMatchingLegend.Com
{
	/// <summary>
	/// 用户信息
	/// </summary>
	public class UserCom : IGameCom, IOnFrame
	{
		public const string MSG_UserSourceChange = "SourceChange@UserCom";

		public GameEntity Entity { get; private set; }
		public Utils.UserData UserData { get; private set; }

		/// <summary>
		/// Countdown, in OnFrame calls, to the next energy point.
		/// </summary>
		private int remainRecoverTime;
		/// <summary>
		/// 剩余可领取的次数
		/// </summary>
		public int RemainRewardEnergyCount = ScriptConst.InitData.AdvertiseEnergyLimit;
		/// <summary>
		/// 数值改变前的值：
		/// </summary>
		public int LastEnergy;
		public int RemainRecoverTime => remainRecoverTime;

		public void OnDestroy()
		{
			// Unregisters so OnFrame stops being called.
			ObjectBus.Remove(this);
			Entity = null;
		}

		public void OnInit(GameEntity entity)
		{
			Entity = entity;
			// Defaults that Init replaces with any stored values.
			UserData = new UserData
			{
				Level = 1,
				Energy = ScriptConst.InitData.EnergyLimit,
				Gold = ScriptConst.InitData.DefaultGold
			};
			LastEnergy = UserData.Energy;
			Init();
		}

		public void Init()
		{
			remainRecoverTime = ScriptConst.InitData.EnergyRecoverySpeed;
			var lvStr = ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_Level", "level");
			// Stored strings that are present must be integers, or int.Parse throws.
			if (!String.IsNullOrEmpty(lvStr)) UserData.Level = int.Parse(lvStr);
			var eStr = ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_Energy", "energy");
			if (!String.IsNullOrEmpty(eStr)) UserData.Energy = int.Parse(eStr);
			var gStr = ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_Gold", "gold");
			if (!String.IsNullOrEmpty(gStr)) UserData.Gold = int.Parse(gStr);
			LastEnergy = UserData.Energy;
		}

		/// <summary>
		/// 离线恢复体力
		/// </summary>
		public void OfflineRecoverEnergy()
		{
			// Offline recovery runs only below EnergyLimit - 1 and never raises energy above that
			// value.
			if (UserData.Energy < (ScriptConst.InitData.EnergyLimit - 1))
			{
				var offline = ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_Time", "offlineTime");
				var residueStr = ClientUtils.GetString("ELNEVAN_TripleMatchingLegend_Time", "residue");

				// Missing keys count as 0.
				var offlineTime = Int32.Parse(offline == null ? "0" : offline);
				var residueTime = Int32.Parse(residueStr == null ? "0" : residueStr);
				// time is the moment the pending countdown started, and remainTime is how long ago
				// that was. With speed 300, stored offlineTime 10000, residue 100 and now 11000,
				// remainTime is 1100. That gives 3 points and leaves 100 on the countdown.
				var time = offlineTime - residueTime;
				var remainTime = TimeUtils.GetTimeStamp() - time;
				if (0 == time)
				{
					remainTime = 0;
				}
				var recoverCount = remainTime / ScriptConst.InitData.EnergyRecoverySpeed;
				this.remainRecoverTime = ScriptConst.InitData.EnergyRecoverySpeed - (remainTime % ScriptConst.InitData.EnergyRecoverySpeed);
				// At the cap, energy is filled only up to EnergyLimit - 1, and the component is
				// not registered for ticking.
				if (UserData.Energy + recoverCount >= ScriptConst.InitData.EnergyLimit - 1)
				{
					var value = ScriptConst.InitData.EnergyLimit - 1 - UserData.Energy;
					ChangeEnergy(value, true);
					return;
				}

				ChangeEnergy(recoverCount, true);
				ObjectBus.Add(this);
			}
		}

		/// <summary>
		/// 改变当前的等级
		/// </summary>
		public void ChangeLevel(int value)
		{
			UserData.Level = value;
			if (Entity != null)
			{
				// "change" carries the new level itself, not a difference.
				Entity.SendMsg(new MsgData(MsgConfig.MSG_UserPropChange).SetData("name", "Level").SetData("value", UserData.Level).SetData("change", value));
			}

			ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Level", "level", value.ToString());
		}

		/// <summary>
		/// 改变体力值
		/// </summary>
		public void ChangeEnergy(int value, bool isFirst = false, Action callback = null)
		{
			if (value == 0)
			{
				return;
			}

			// LastEnergy is recorded before the floor check, so even a rejected change updates it.
			LastEnergy = UserData.Energy;

			// Energy may reach -1 but not go lower. From 0, a change of -1 is applied and a change
			// of -2 is ignored.
			if (UserData.Energy + value < -1)
			{
				return;
			}

			UserData.Energy += value;
			if (Entity != null)
			{
				Entity.SendMsg(new MsgData(MsgConfig.MSG_UserPropChange).SetData("name", "Energy").SetData("value", UserData.Energy).SetData("change", value));
			}

			ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Energy", "energy", UserData.Energy.ToString());

			// The callback is passed only here, so the early returns never forward it.
			GameServerUtils.OnChangeEnergy(value, callback);

			// Registers for ticking below EnergyLimit, while OnFrame unregisters at EnergyLimit -
			// 1.
			if (UserData.Energy < ScriptConst.InitData.EnergyLimit)
			{
				ObjectBus.Add(this);
			}
		}

		/// <summary>
		/// 改变金币
		/// </summary>
		public bool ChangeGold(int value, bool log = true)
		{
			// Gold never goes below zero. A change that would do so returns false, and shows a
			// message only when log is true.
			if (UserData.Gold + value < 0)
			{
				if (log)
				{
					PubUtils.ShowScrollMsg(ScriptConst.I18nM.GetString("coin_not_enough"));
				}
				return false;
			}
			UserData.Gold += value;
			if (Entity != null)
			{
				Entity.SendMsg(new MsgData(MsgConfig.MSG_UserPropChange).SetData("name", "Gold").SetData("value", UserData.Gold).SetData("change", value));
			}
			ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Gold", "gold", UserData.Gold.ToString());
			return true;
		}

		
		public void ChangeFreePower()
		{
			// Decrements the local count and reports -1 to the server.
			RemainRewardEnergyCount--;
			GameServerUtils.OnChangeFreePower(-1);
		}

		public float OnFrame()
		{
			// At EnergyLimit - 1 or more, the countdown resets, the component unregisters and
			// returns -1.
			if (UserData.Energy >= ScriptConst.InitData.EnergyLimit - 1)
			{
				remainRecoverTime = ScriptConst.InitData.EnergyRecoverySpeed;
				ObjectBus.Remove(this);
				return -1;
			}
			remainRecoverTime--;
			if (remainRecoverTime <= 0)
			{
				ChangeEnergy(1);
				remainRecoverTime = ScriptConst.InitData.EnergyRecoverySpeed;
			}
			// Saves the current timestamp and the elapsed part of the countdown on every tick, for
			// OfflineRecoverEnergy.
			ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Time", "offlineTime", TimeUtils.GetTimeStamp().ToString());
			ClientUtils.SetString("ELNEVAN_TripleMatchingLegend_Time", "residue", (ScriptConst.InitData.EnergyRecoverySpeed - remainRecoverTime).ToString());
			return 1;
		}

		/// <summary>
		/// 重置各种设置
		/// </summary>
		public void CheckData()
		{
			CheckFreeEnergyData();
			CheckEnergyData();
			CheckMaxLevelData();
		}

		public void CheckMaxLevelData()
		{
			if (!string.IsNullOrEmpty(GameServerUtils.ServerData.maxLevel))
			{
				int maxLevel = int.Parse(GameServerUtils.ServerData.maxLevel);
				// The server value is treated as the highest level cleared, so play continues
				// from the next one.
				maxLevel = maxLevel + 1;
				// The level is set only when it differs, so an unchanged value sends no message
				// and writes nothing.
				if (maxLevel != UserData.Level)
				{
					ChangeLevel(maxLevel);
				}
			}
		}

		/// <summary>
		/// 是否有体力数据更新
		/// </summary>
		public void CheckEnergyData()
		{
			if (!string.IsNullOrEmpty(GameServerUtils.ServerData.power))
			{
				int power = int.Parse(GameServerUtils.ServerData.power);
				if (power != UserData.Energy)
				{
					// Server energy replaces the local value directly, with no message, no storage
					// write and no server report.
					LastEnergy = UserData.Energy;
					UserData.Energy = power;
				}
			}
		}

		public void CheckFreeEnergyData()
		{
			if (!string.IsNullOrEmpty(GameServerUtils.ServerData.freePower))
			{
				// Replaces the remaining free energy claims whenever the server provides a value.
				RemainRewardEnergyCount = int.Parse(GameServerUtils.ServerData.freePower);
			}
		}
	}
}
