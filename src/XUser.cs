using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's cars as they are now: colour and stats after the saved upgrade levels.
/// </summary>
public class XUser
{
    public class CarData
    {
        public int idx;
        public Color color;
        public float TopSpeed;
        public float Acc;
        public float NosSpeed;
        public float Handle;

        /// <summary>
        /// Base stat plus the saved level times the gain per level.
        /// </summary>
        public void updateCarProperty()
        {
            XGameConfigs cfg = XGameConfigs.instance;
            XGameConfigs.Car car = cfg.cars[idx];
            TopSpeed = car.topSpeed + LocalDB.getCarTopSpeedLevel(idx) * cfg.topSpeedPerLevel;
            Acc = car.acc + LocalDB.getCarAccLevel(idx) * cfg.accPerLevel;
            NosSpeed = car.nosSpeed + LocalDB.getCarNosSpeedLevel(idx) * cfg.nosSpeedPerLevel;
            Handle = car.handle + LocalDB.getCarHandleLevel(idx) * cfg.handlePerLevel;
        }
    }

    public static XUser instance;

    private List<CarData> carDataList = new List<CarData>();

    public XUser()
    {
        instance = this;
        for (int i = 0, count = XGameConfigs.instance.cars.Count; i < count; i++)
        {
            CarData data = new CarData();
            data.idx = i;
            data.color = XGameConfigs.instance.cars[i].color;
            data.updateCarProperty();
            carDataList.Add(data);
        }
    }

    public List<CarData> getCarDataList()
    {
        return carDataList;
    }

    public CarData GetCarData(int idx)
    {
        return carDataList[idx];
    }
}
