// Данные предмета, которые возвращает сохранение
[System.Serializable]
public class ItemData
{
    public int itemID;
    public string itemName;
    public bool isKey;
}
