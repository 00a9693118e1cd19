/*
 * Context menu for a single inventory slot: it labels its action button from the item's type and
 * name, applies the item's effect when used, drops one unit, or fills a description panel. The
 * caller must set usesItem and usesSlot before enabling the object, because OnEnable reads
 * usesItem and caches the button text that UseItem later rewrites. Depending on the item, effects
 * go to player stats, a nearby car or fireplace from ActionLog, the selected slot's durability, or
 * the throwing and build managers. The menu hides itself when the pointer leaves it or when the
 * slot's amount reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

//Просто меню предмета, реализация зависит от типа объекта

public class ItemMenu: MonoBehaviour, IPointerExitHandler
{
    /// <summary>
    /// Player stats that food changes directly in UseItem.
    /// </summary>
    public PlayerHaracteristics ph;
    /// <summary>
    /// Slot whose amount is decremented on every successful use or drop.
    /// </summary>
    public Slot usesSlot;
    //Слот активного предмета
    public Item usesItem;
    //Используемый предмет
    public UnityEngine.Events.UnityAction usingItem;
    //Вызываемый глобальный эвент для разных объектов
    public InventoryManager inventoryManager;
    /// <summary>
    /// UI elements that InfoItem fills and shows.
    /// </summary>
    [Space]
    public GameObject descriptionPanel;
    public Image item_icon;
    public Text item_name;
    public Text item_amount;
    public Text item_durability;
    public Text item_description;
    /// <summary>
    /// Looked up in OnEnable from the first child's first child, so UseItem depends on the menu
    /// having been enabled at least once.
    /// </summary>
    private Text UseBtt;
    /// <summary>
    /// Target slot for repair items; duct tape and sewing kit do nothing while it is null.
    /// </summary>
    public Slot select_slot;

    [Space]
    [SerializeField] private ThrowingManager throwingManager;
    [SerializeField] private BuildManager buildManager;

    void OnEnable()
    {
        // No item assigned leaves the label and the cached button reference unchanged.
        if(usesItem == null){return;}
        
        UseBtt = transform.GetChild(0).GetChild(0).GetComponent<Text>();
        
        if (usesItem is foodItem)
        {
            var food = usesItem as foodItem;
            // Food with the cooked flag shows "cook" only while ActionLog reports a fireplace.
            // Otherwise the larger of food and water points picks the verb; for example, food 10
            // and water 20 gives "drink", and a tie gives "eat".
            if ((bool)food.cooked && ActionLog.GetValue("around fireplace") != false)
            {
                UseBtt.text = "Приготовить";
            }else{
                UseBtt.text = food.food_point>= food.water_point ? "Съесть" : "Выпить";
            }
        }

        else if (usesItem is armorItem)
        {
            UseBtt.text = "Использовать";
        }

        else if (usesItem is weaponItem)
        {
            UseBtt.text = "Использовать";
        }
        else
        {
            // Car and fireplace actions need the matching ActionLog entry; without it, gasoline,
            // toolbox and matches fall through to the generic label.
            if (usesItem.name=="gasoline" && ActionLog.GetValue("around car") != false)
            {
                UseBtt.text = "Заправить";
            }else if (usesItem.name == "toolbox" && ActionLog.GetValue("around car") != false)
            {
                UseBtt.text = "Отремонтировать";
            }else if(usesItem.name=="duct tape"){
                UseBtt.text = "Залатать";
            }else if(usesItem.name=="sewing Kit"){
                UseBtt.text = "Залатать";
            }else if(usesItem.name=="f1_grenade"){
                UseBtt.text = "Метнуть";
            }else if(usesItem.name=="flaer"){
                UseBtt.text = "Метнуть";
            }else if(usesItem.name=="matches" && ActionLog.GetValue("around fireplace") != false){
                UseBtt.text = "Разжечь";
            }else if(usesItem.name=="campfire"){
                UseBtt.text = "Разместить";
            }else if(usesItem.name=="molotov cocktail"){
                UseBtt.text = "Метнуть";
            }else if(usesItem.name=="barbedwire"){
                UseBtt.text = "Разместить";
            }else if(usesItem.name=="claymore"){
                UseBtt.text = "Разместить";
            }else if(usesItem.name=="landmine"){
                UseBtt.text = "Разместить";
            }else if(usesItem.name=="beartrap"){
                UseBtt.text = "Разместить";
            }else{
                UseBtt.text = "Использовать";
            }
        }
    }
    
    public void UseItem()
    {
        // The callback runs before any item check, so it fires even when no item is assigned or
        // the slot is empty.
        if (usingItem != null)
        {
            usingItem();
        }
        
        if(usesItem == null){return;}
        
        // An empty slot closes the menu instead of applying an effect.
        if(usesSlot.amount <= 0)
        {
            gameObject.SetActive(false);
            return;
        }

        if (usesItem is foodItem)
        {
            var food = usesItem as foodItem;
            if ((bool)food.cooked && ActionLog.GetValue("around fireplace") != false)
            {
                // Cooking consumes one unit only when the fireplace's Groph returns true; a false
                // result leaves the slot unchanged.
                if((ActionLog.GetValue("around fireplace") as fireplace).Groph(food)){
                    usesSlot.amount -= 1;
                    usesSlot.UpdateAmount();
                }
            }else{
                UseBtt.text = food.food_point >= food.water_point ? "Съесть" : "Выпить";
                // Every food stat is added as is, so negative points in the item lower the
                // player's values.
                ph.player_health += food.heal_point;
                ph.player_hungry += food.food_point;
                ph.player_water += food.water_point;
                ph.player_temperarure += food.temperature_point;
                
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
            }
        }

        else if (usesItem is armorItem)
        {
            // Armor and weapons only log a message and consume nothing.
            print("Использовал броню");
        }

        else if (usesItem is weaponItem)
        {
            print("Использовал оружие");
        }
        else
        {
            //Зажигалочки, машинки, электроника
            if (usesItem.name == "gasoline" && ActionLog.GetValue("around car") != false)
            {
                UseBtt.text = "Заправить";
                (ActionLog.GetValue("around car") as CarController).gameObject.GetComponent<CarHaracteristics>().fuel+=50;
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
            }else if (usesItem.name == "toolbox" && ActionLog.GetValue("around car") != false)
            {
                UseBtt.text = "Отремонтировать";
                (ActionLog.GetValue("around car") as CarController).gameObject.GetComponent<CarHaracteristics>().health+=25;
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
            }
            
            // This chain is checked independently of the car chain above, so a gasoline or toolbox
            // use also passes through it.
            if (usesItem.name == "matches" && ActionLog.GetValue("around fireplace") != false)
            {
                UseBtt.text = "Разжечь";
                (ActionLog.GetValue("around fireplace") as fireplace).OnFire();
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
            }else if(select_slot!=null && usesItem.name=="duct tape"){
                UseBtt.text = "Залатать";
                // Duct tape adds 15 durability and a sewing kit adds 50; the code sets no upper
                // limit here.
                select_slot.durability+=15;
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                select_slot.RefreshText();
            }else if(select_slot!=null && usesItem.name=="sewing Kit"){
                UseBtt.text = "Залатать";
                select_slot.durability+=50;
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                select_slot.RefreshText();
            }else if(usesItem.name=="f1_grenade"){
                UseBtt.text = "Метнуть";
                // Throwables hand the item to the throwing manager and use up one unit
                // immediately.
                throwingManager.Thrower(usesItem);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else if(usesItem.name=="flaer"){
                UseBtt.text = "Метнуть";
                throwingManager.Thrower(usesItem);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else if(usesItem.name=="campfire"){
                UseBtt.text = "Разместить";
                inventoryManager.player.transform.GetChild(0).GetComponent<AnimationController>().Interact(5);
                // The prefab is loaded from Resources by the item's name, so each placeable
                // campfire needs a prefab at "Items/items prefabs/" plus that name, spawned at the
                // player's position.
                Instantiate((GameObject)Resources.Load("Items/items prefabs/"+usesItem.name),inventoryManager.player.transform.position,Quaternion.identity);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else if(usesItem.name=="molotov cocktail"){
                UseBtt.text = "Метнуть";
                throwingManager.Thrower(usesItem);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else if(usesItem.name=="barbedwire"){
                UseBtt.text = "Разместить";
                // Traps and wire go to the build manager for placement; the unit is deducted right
                // away, before placement completes.
                buildManager.SetBuild(usesItem);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else if(usesItem.name=="claymore"){
                UseBtt.text = "Разместить";
                buildManager.SetBuild(usesItem);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else if(usesItem.name=="landmine"){
                UseBtt.text = "Разместить";
                buildManager.SetBuild(usesItem);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else if(usesItem.name=="beartrap"){
                UseBtt.text = "Разместить";
                buildManager.SetBuild(usesItem);
                usesSlot.amount -= 1;
                usesSlot.UpdateAmount();
                usesSlot.RefreshText();
            }else{
                UseBtt.text = "Использовать";
            }
        }

        // Only an exact zero closes the menu after a use; a failed cook or an unmatched name
        // leaves it open.
        if(usesSlot.amount == 0)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Removes one unit and passes it, with the slot's durability and ammo, to the inventory
    /// manager for spawning; the menu stays open even when the slot empties.
    /// </summary>
    public void DropItem()
    {
        if(usesSlot.amount <= 0)
        {
            return;
        }
        
        usesSlot.amount--;
        inventoryManager.DropItem(usesSlot.item, 1, usesSlot.durability, usesSlot.ammo);
        usesSlot.UpdateAmount();
    }

    /// <summary>
    /// Fills and shows the description panel from the slot's item rather than from usesItem, but it
    /// still needs usesItem to be set and the slot to be non-empty.
    /// </summary>
    public void InfoItem()
    {
        if (usingItem != null)
        {
            usingItem();
        }
        
        if (usesItem == null)
        {
            return;
        }
        
        if (usesSlot.amount <= 0)
        {
            return;
        }
        item_icon.sprite=usesSlot.item.item_sprite;
        item_name.text=usesSlot.item.item_name;
        item_amount.text="количество: "+usesSlot.amount.ToString();
        // Durability text appears only for items that track it; otherwise it is cleared so earlier
        // text does not remain.
        if(usesSlot.item.use_durability){
            item_durability.text="прочность: "+usesSlot.durability.ToString();
        }else{
            item_durability.text="";
        }
        item_description.text=usesSlot.item.item_description;
        
        descriptionPanel.SetActive(true);
    }

    /// <summary>
    /// Closes the menu as soon as the pointer leaves it, so it is shown only while hovered.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        gameObject.SetActive(false);
    }
}
