/*
 * Forms one entry of the flight chart: either a city, with a dot on the timeline, a holder showing
 * its name and a top slot for income and expense, or a connection, with a holder only. setActive
 * swaps the holder between blue and orange textures, or blanks it while keeping the old texture in
 * backupTexture. The bottom slot is shared: a number badge (setBottomNumber, SetTopNumbers) and a
 * status line (setBottomText) replace each other there.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlightChartItem : Element2D
{
	
	/// <summary>
	/// Created only for city items and null for connections, so changeDotColor is meant for city
	/// items only.
	/// </summary>
	public Element2D dot;
	public Element2D chartHolder;
	private Element2D cityNameHolder;
	
	private Element2D bottomNumberHolder;	
	private Element2D topNumberHolder;
	
	/// <summary>
	/// Holder texture saved by setActive(..., true) while the holder is blanked.
	/// </summary>
	private Texture2D backupTexture;
	
	public bool isCity;
	public string name;
	/// <summary>
	/// The holder's top edge is the dot row's y plus the dot height plus 5 px, which places it just
	/// below the dot.
	/// </summary>
	public float chartYoffset=0;
	
	
	
	/// <summary>
	/// Connection items get an empty name here and have it set by FlightChart afterwards. A city's
	/// name label is centred over the holder 5 px from its top, and only when a name is given.
	/// </summary>
	public FlightChartItem(bool isCity, Vector2 dotPos, string cityName="")
	{		
		name=cityName;
		this.isCity=isCity;
		InitElement2D(Vector2.zero);
		
		chartHolder=new Element2D();
		
		
		bottomNumberHolder=new Element2D();
		
		
		
		chartYoffset=dotPos.y+5+AMCore.Instance.libraries.airportGUI.flight_chart_graphics["dotGrey"].height;
		
		Vector2 chartHolderPos=new Vector2(dotPos.x, chartYoffset);
		
		if(isCity==true)
		{
			
			topNumberHolder=new Element2D();
			chartHolder.addChild(topNumberHolder);
			
			chartHolder.InitElement2D(chartHolderPos,AMCore.Instance.libraries.airportGUI.flight_chart_graphics["cityBlue"]);
			
			
			
			dot=new Element2D();
			// Centres the dot horizontally over the city holder on the dot row.
			dot.InitElement2D(new Vector2(dotPos.x+AMCore.Instance.libraries.airportGUI.flight_chart_graphics["cityBlue"].width/2-AMCore.Instance.libraries.airportGUI.flight_chart_graphics["dotGrey"].width/2,dotPos.y), AMCore.Instance.libraries.airportGUI.flight_chart_graphics["dotGrey"]);
			addChild(dot);
			
			if(cityName!=string.Empty)
			{
				
				cityNameHolder=new Element2D();
				
				int width=0;
				int height=0;
				Texture2D cityTitle=GRPCore.Instance.textureUtility.TextToTexture2D(cityName,out width, out height, Color.white, LCFontSize._16, LCFont.Noa, -1, true, true);
				
				cityNameHolder.InitElement2D( new Vector2(chartHolder.width/2-width/2, 5), cityTitle);
				chartHolder.addChild(cityNameHolder);				
				
			}
						
		}
		else
		{
			
			chartHolder.InitElement2D(chartHolderPos, AMCore.Instance.libraries.airportGUI.flight_chart_graphics["conectionBlue"]);
			
		}
		
		addChild(chartHolder);
		chartHolder.addChild(bottomNumberHolder);
		
		
	}
	
	/// <summary>
	/// Used by FlightChart to advance the layout position after each item.
	/// </summary>
	public float holderWidth
	{
		get{return chartHolder.width;}		
	}
	
	public void changeDotColor(bool orange)
	{
		
		if(orange==true)
		{
			dot.texture=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["dotOrange"];
		}
		else
		{
			dot.texture=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["dotGrey"];
		}
	}
	
	/// <summary>
	/// Draws nothing when the value is zero or negative and profitCalc is false, so the previous
	/// content remains. Cost values are always shown with a minus sign; profit is shown signed.
	/// City badges turn green for values of 0 or more and red for negative ones; connections keep
	/// the fuel icon background.
	/// </summary>
	public void setBottomNumber(int newNumber, bool profitCalc=false)
	{
	
		
		if(newNumber>0 || profitCalc==true)
		{
			
			string numberLabel=string.Empty;
			if(profitCalc==true)
			{
				numberLabel=addSign(newNumber);
			}
			else
			{	
				
				numberLabel=addSign(newNumber, true);
			}
			
			Texture2D icon=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["fuelIcon"];
			
			List<FlattenTextureData> moneyData=new List<FlattenTextureData>();
			
			FlattenTextureData backgroundData=new FlattenTextureData(0,0, icon);
			FlattenTextureData number=new FlattenTextureData(0,2, numberLabel, Color.white, LCFont.Noa, LCFontSize._24, TextAnchor.UpperLeft, -1);
			
			int labelWidth=(int)GRPCore.Instance.textureUtility.CalcLabelRect(number).width;
			// Right-aligns the number 5 px from the icon's right edge.
			number.x=icon.width-labelWidth-5;
			
			if(isCity==true && newNumber>=0)
			{
				backgroundData=new FlattenTextureData(0,0, AMCore.Instance.libraries.airportGUI.flight_chart_graphics["moneyGreen"]);
			}
			else if(isCity==true && newNumber<0)
			{
				backgroundData=new FlattenTextureData(0,0, AMCore.Instance.libraries.airportGUI.flight_chart_graphics["moneyRed"]);
			}
			
			
			moneyData.Add(backgroundData);		
			moneyData.Add(number);
			
			
			Texture2D	bottomNumberTexture=GRPCore.Instance.textureUtility.FlattenTexture(icon.width, icon.height, moneyData.ToArray(), true, false, true);
			
			
			
			
			bottomNumberHolder.InitElement2D(new Vector2(5, chartHolder.height-icon.height-5), bottomNumberTexture);
			
		}
		
	}
	
	
	/// <summary>
	/// The two lines are right-aligned 10 px from the holder's right edge, with the expense always
	/// signed minus, and then the bottom badge shows the difference. With a profit of 500 and an
	/// expense of 200, the top reads "+ 500" and "- 200" and the bottom reads "+ 300" on green.
	/// Connection items skip the top part because they have no top holder.
	/// </summary>
	public void SetTopNumbers(int profit, int expanse)
	{
		if(isCity==true)
		{
			
			List<FlattenTextureData> numbersData=new List<FlattenTextureData>();		
				
			
			FlattenTextureData profitNumber=new FlattenTextureData(0,0, addSign(profit), ColorHelper.HexToColor("105C83"), LCFont.Noa, LCFontSize._24, TextAnchor.UpperLeft, -1);
			int labelWidth=(int)GRPCore.Instance.textureUtility.CalcLabelRect(profitNumber).width;
			int labelHeight=(int)GRPCore.Instance.textureUtility.CalcLabelRect(profitNumber).height;
			profitNumber.x=(int)chartHolder.width-10-labelWidth;
			
	
			
			FlattenTextureData expanseNumber=new FlattenTextureData(30,0, addSign(expanse, true), ColorHelper.HexToColor("105C83"), LCFont.Noa, LCFontSize._24, TextAnchor.UpperLeft, -1);
			
			labelWidth=(int)GRPCore.Instance.textureUtility.CalcLabelRect(expanseNumber).width;
			expanseNumber.x=(int)chartHolder.width-10-labelWidth;
			expanseNumber.y=profitNumber.y+labelHeight;
				
			
			
			
		
			
			numbersData.Add(profitNumber);
			numbersData.Add(expanseNumber);
			
			
			Texture2D	topNumberText=GRPCore.Instance.textureUtility.FlattenTexture((int)chartHolder.width, (int)chartHolder.height, numbersData.ToArray(), true, false, true);
			
			topNumberHolder.InitElement2D(new Vector2(0,30), topNumberText);
						
			
		}
		
		setBottomNumber(profit-expanse, true);
		
		
				
	}
	
	
	
	/// <summary>
	/// Reuses the bottom holder, so the text replaces any number badge; it is centred horizontally
	/// and sits 5 px above the holder's bottom.
	/// </summary>
	public void setBottomText(string message)
	{

		
		int width=0;
		int height=0;
		
		Texture2D text=GRPCore.Instance.textureUtility.TextToTexture2D(message,out width, out height, ColorHelper.HexToColor("000000"), LCFontSize._24, LCFont.Noa, -1, true, true);
		
		bottomNumberHolder.InitElement2D(new Vector2(chartHolder.width/2-width/2,chartHolder.height-height-5), text);
		
	}
	
	
	public void clearBottomText()
	{
	
			if(bottomNumberHolder!=null)
			{
				bottomNumberHolder.texture=null;
			}

	}
	
	

	
	/// <summary>
	/// Zero returns "0". alwaysNegative prefixes "- " to the number as given; otherwise positive
	/// numbers give "+ 7" and negative numbers give "- 7".
	/// </summary>
	private string addSign(int number, bool alwaysNegative=false)
	{
		if(number==0)
		{
			return number.ToString();
		}
		
		if(alwaysNegative==true)
		{
			return "- "+number;
		}
		
		if(number>0)
		{			
			return "+ "+number;		
		}		
		else
		{		
			return "- "+(-number);
		}
		
	}

	/// <summary>
	/// Only blanks the textures; the holders stay attached and are reinitialized by the next set
	/// call.
	/// </summary>
	public void clearInfo()
	{
			if(topNumberHolder!=null)
			{
				topNumberHolder.texture=null;
			}
			
			if(bottomNumberHolder!=null)
			{
				bottomNumberHolder.texture=null;
			}
		
	}
	
	/// <summary>
	/// With makeEmpty, the current holder texture is saved and the holder blanked. Without it, any
	/// saved texture is restored and then overwritten by the blue or orange one, so afterwards the
	/// colour always follows active and the backup is cleared.
	/// </summary>
	public void setActive(bool active, bool makeEmpty=false)
	{
		
		if(makeEmpty==false)
        {
			
			if(backupTexture!=null)
			{
				chartHolder.texture=backupTexture;
				backupTexture=null;
			}
			
			if(active==true)
			{
				
				if(isCity==true)
				{
					chartHolder.texture=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["cityOrange"];			
				}
				else
				{
					chartHolder.texture=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["conectionOrange"];			
				}
				
			}
			else
			{
				if(isCity==true)
				{
					chartHolder.texture=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["cityBlue"];				
				}
				else
				{
					chartHolder.texture=AMCore.Instance.libraries.airportGUI.flight_chart_graphics["conectionBlue"];			
				}
			}
			
		}
		else
		{
			
			backupTexture=chartHolder.texture;
			chartHolder.texture=null;
			
		}
		
	}
	
	
	
	
	
}
