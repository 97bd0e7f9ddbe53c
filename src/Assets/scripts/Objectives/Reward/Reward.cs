/*
 * Builds the on-screen image for a single reward and applies its effect to the game when it is
 * unlocked. The reward's type and string identifier are fixed by the constructor, except that a
 * random airport reward rewrites its identifier. createImage shows a card for an airplane or
 * airport found by key, or a fixed credits graphic. unlock changes inventory, highlight or era
 * state depending on the type, and destroyImage releases the image so it can be built again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Reward
{
	// for the rewards given to the player.
	private string _identifier;
	private RewardType _type;
	private Element2D _rewardImage;

	public Reward (RewardType type, string identifier)
	{
		_type = type;
		_identifier = identifier;
	}
	
	public void createImage ()
	{
		_rewardImage = new Element2D ();
		_rewardImage.InitElement2D (Vector2.zero, null);
		_rewardImage.nameID = "card";
		
		// item stays null for credits and for any airplane or airport key with no match, so no
		// card is built; an unmatched airplane or airport leaves the container with no child.
		object item = null;
		switch (_type) {
		case RewardType.airplane:
			item = AMCore.Instance.libraries.sharedInfo.AirplanesSharedInfo.Find (
				delegate(AirplaneSharedInfo item2)
				{
					return item2.Key == _identifier;
				});
			break;
		case RewardType.airport:
			item = AMCore.Instance.worldData.airports.Find (
				delegate(AirportWO item2)
				{
					return item2.Key == _identifier;
				});
			break;
		case RewardType.credits:
			break;
		}
		
		if (item != null) {
			Card card = new Card ();
			card.InitCard (CardType.child, item, "card", true, false);
			card.x = 0;
			card.y = 0;

			if (_type == RewardType.airport || _type == RewardType.airplane) 
			{
				// even though InitCard already checks for airplanes, we have to do it here as well. Airports always have to be exceptionally checked.
				card.expandButton.visible = false;
				
				if (card.useButton != null)
					card.useButton.visible = false;
				
				if (card.zoomInButton != null)
					card.zoomInButton.visible = false;
			}
			
			if (card.sellPlaneButton != null)
				card.sellPlaneButton.visible = false;
			
			if (card.flavorTextElement != null)
				card.flavorTextElement.visible = false;

			_rewardImage.addChild (card);
            
		} else if (_type == RewardType.credits) {
			Element2D rewardElement = new Element2D();
			rewardElement.InitElement2D(Vector2.zero, AMCore.Instance.libraries.interfaceGUI.reward_credits);
			rewardElement.width = 257;
			rewardElement.height = 159;
			rewardElement.y = 10;
			
            rewardElement.clickableArea = new UnityEngine.Rect(0, 0, 0, 0);
			
			_rewardImage.addChild(rewardElement);
		}
		
		_rewardImage.clickableArea = new UnityEngine.Rect(0,0, 0, 0);
	}
	
	public bool unlock ()
	{
		switch (_type) {
		case RewardType.airplane:
			AMCore.Instance.hudManager.highlightRewardType = RewardType.airplane;
			AMCore.Instance.hudManager.highlightRewardKey = _identifier;
			return true;
		case RewardType.credits:
			int credits = 0;
			// An identifier that is not an integer is only logged and leaves credits at 0.
			try{credits = int.Parse(_identifier);}
			catch(FormatException e) {Console.WriteLine(e.Message);}
			// In free-to-play the credit amount is not added, yet the reward still counts as
			// unlocked and the method returns true.
			if (!AMCore.Instance.objectiveManager.freeToPlay)
				AMCore.Instance.inventoryData.changeCredits (credits, false, ChangeCreditsType.reward, 2014);
			
			return true;
		case RewardType.airport:
			AirportWO airport = null;
			
			// Random.Range with ints excludes its maximum, so 3 unowned airports give an index
			// from 0 to 2; with none free, airport stays null and the identifier stays "rnd".
			if(_identifier == "rnd")
			{
				List<AirportWO> freeAirports = AMCore.Instance.worldData.airports.FindAll(delegate(AirportWO item) {return !item.Owned;});
				// only search non-owned airports
				if (freeAirports.Count > 0)
				{
					int rnd = UnityEngine.Random.Range(0, freeAirports.Count);
					airport = freeAirports[rnd];
					// change the identifier from "rnd" to the new key, so that the highlighting works
					_identifier = airport.Key;
				}
			}
			else
			{
				airport = ObjectiveHelper.GetAirport (_identifier);
			}
			
			if (airport != null) {
				AMCore.Instance.inventoryData.AddAirport (airport);
			}
			
			AMCore.Instance.hudManager.highlightRewardType = RewardType.airport;
			AMCore.Instance.hudManager.highlightRewardKey = _identifier;
			return true;
		case RewardType.era:
			// "1" and any unlisted identifier keep the Pioneers era.
			Era newEra = Era.Pioneers;
			switch (_identifier) {
			case "1":
				break;
			case "2":
				newEra = Era.Global;
				break;
			case "3":
				newEra = Era.Jet;
				break;
			case "4":
				newEra = Era.Modern;
				break;
			}
			
			ScoreManager.Instance.addPoints("eras_unlocked");
			AMCore.Instance.gameLayerManager.currentEra = newEra;
			
			// An era reward reports false, while airplane, credits and airport rewards report
			// true.
			return false;
		default:
			break;
		}
		return false;
	}

	internal void destroyImage ()
	{
		if (_rewardImage != null) {
			_rewardImage.Dispose (false);
			// Clearing the field makes repeated calls do nothing and lets createImage build a
			// fresh image.
			_rewardImage = null;
		}	
	}

	public string identifier {
		get {
			return _identifier;
		}
	}
	
	public RewardType type {
		get {
			return _type;
		}
	}
	
	public Element2D rewardImage {
		get {
			return _rewardImage;
		}
	}
}
