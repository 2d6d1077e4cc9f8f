/*
 * Applies pending GM commands from the command bucket service to the user. Each command is parsed
 * by name and marked processed when its name is recognised. When at least one command was fetched,
 * it refreshes gacha data if items were added and queues a restart scene load if levels or stars
 * changed. It then syncs the bucket, saves the user and updates mail.
 */
using System;
using strange.extensions.command.impl;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pitaya.Services;

namespace TorreDor
{
	public class ExecuteGMCommand : Command
	{
		/// <summary>
		/// Per-run flags, reset at the start of Execute because pooled command instances are
		/// reused.
		/// </summary>
		bool newGachaItem ;
        bool needRestart;

		[Inject]
		public IUser user{ get; set;}

		[Inject]
		public ICommandBucketService commandBucketService{ get; set;}

        [Inject]
        public IPitayaService pitaya { get; set; }
        
        [Inject]
        public SaveUserSignal saveUser { get; set; }

        [Inject]
        public UpdateMailSignal updateMail{ get; set; }

		[Inject]
		public IGachaItemDic gachaItemDic{ get; set; }

		[Inject]
		public UpdateGachaDataSignal updateGachaData { get; set; }

		public override void Execute ()
        {
            
			newGachaItem = false;
            needRestart = false;
            List<SbsCommandData> commands = commandBucketService.GetIncompleteCommands ();
			for (int i = 0; i < commands.Count; i++) {
				ParseCommand (commands [i]);
			}
			// When the list is empty, nothing is synced or saved.
			if (commands.Count > 0) {
				if (newGachaItem) {
					updateGachaData.Dispatch ();
				}
                if (needRestart)
                {
                    // Scene loading goes through Loom's main-thread queue instead of being called
                    // inline.
                    Loom.QueueOnMainThread(delegate
                    {
                        SceneManager.LoadScene("Restart");
                    }, 1);
                }
                commandBucketService.Sync (true);
                saveUser.Dispatch(true);
                updateMail.Dispatch();
            }
        }

        /// <summary>
        /// Most cases parse arg with Int32.Parse, which throws on a non-numeric arg. That exception
        /// leaves this method before MarkAsProcessed and escapes the loop in Execute.
        /// </summary>
        private void ParseCommand(SbsCommandData command)
        {
			bool result = true;
            switch (command.name)
            {
            case "AddCurrency":
            case "AddEnergy":
            case "AddCoin":
            case "AddTileClear":
            case "AddInstaBomb":
            case "AddBrush":
            case "AddTicket":
            case "Addlove":
            case "AddReviveTicket":
                // Add commands are not applied directly; they become local mail with the parsed
                // amount.
                user.AddLocalMail(command.name, Int32.Parse(command.arg));
                break;
            case "SetItem":
            case "AddItem":
				{
					int itemId = Int32.Parse (command.arg);
					int themeId = gachaItemDic.GetThemeIDByID (itemId);
					// An item id with no theme (a negative result) breaks out of the switch
					// without setting newGachaItem, yet is still marked processed, because result
					// stays true.
					if (themeId < 0) {
						break;
					}
					user.gachaData.AddGachaItemOfPool (themeId, itemId);
					newGachaItem = true;
				}
                break;
            case "SetCurrency":
                // Set commands apply the difference from the current value. Example: arg 500 with
                // currency 320 applies +180, and arg 100 applies -220.
                pitaya.syncEcnomicLaw(user.HandleCurrency((Int32.Parse(command.arg) - user.currency), false, "GM_SET", 1), "GM_SET");
                break;
            case "SetCoin":
                pitaya.syncEcnomicLaw(user.HandleCoin(0, (Int32.Parse(command.arg) - user.coin), 0, "", 0), "GM_SET");
                break;
            case "SetEnergy":
                user.energy = Int32.Parse(command.arg);
                break;
            case "SetTileClear":
                user.boosts[BoostType.TileClear].amount = Int32.Parse(command.arg);
                break;
            case "SetInstaBomb":
                user.boosts[BoostType.InstaBomb].amount = Int32.Parse(command.arg);
                break;
            case "SetBrush":
                user.boosts[BoostType.ChangeAllColor].amount = Int32.Parse(command.arg);
                break;
            case "SetTicket":
                user.gachaData.gachaTicket = Int32.Parse(command.arg);
                break;
            case "ResetSelect":
                user.avatarData.currentFightAvatarID = CharacterConstants.CHARACTER_DEFAULT_ID_PENGUIN;
                break;
            case "ResetPlayer":
                user.Init();
                break;
            case "SetMaxLevel":
                needRestart = true;
                user.GMSetMaxLevel(command.arg);
                break;
            case "SetStars":
                needRestart = true;
                user.GMSetLevelStars(command.arg);
                break;
            case "ResetPayCheck":
                user.payCheckMissionData.ResetMissionData();
                break;
            default:
				result = false;
				break;
            }
			// Unknown command names stay unprocessed, so GetIncompleteCommands can return them
			// again on a later run.
			if (result) {
				commandBucketService.MarkAsProcessed (command.id, true);
			} 
        }
    }
}
