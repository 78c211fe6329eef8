/*
 * Base store plate. Init stores the shop item and the attached background sprite; GetSize reports
 * that sprite's size and so needs Init first. Buy does nothing here.
 */
using UnityEngine;

[RequireComponent(typeof(SimpleSprite))]
public class StoreFrontItemPlate : StoreFrontItem {
	
	protected ShopConfigItem _shopItem;
	protected SimpleSprite _backgroundSprite;
	
	public override void Init(ShopConfigItem item){
		_shopItem = item;
		_backgroundSprite = this.GetComponent<SimpleSprite>();
	}

	public Vector2 GetSize(){
		return new Vector2(_backgroundSprite.width, _backgroundSprite.height);
	}
	
	public virtual void Buy(){}
}
