public class ActorModification
{
    #region Конструктор

    public ActorModification(
        ActorProperty property_,
        ActorOperator operator_,
        float value_
    )
    { 
        this.property_ = property_;
        this.operator_ = operator_;
        this.value_ = value_; 
    }

    #endregion

    #region Поля

    // нужно сохранить для идентификации, т.к. свойства из внешних данных тоже передают
    // в конфиг посредством модификаторов
    public ActorProperty    property_;
    public ActorOperator    operator_;
    public float            value_;

    #endregion

    #region Общие методы

    /// <summary>
    /// If the previous value is NaN, the value is assigned instead of added, because adding to NaN
    /// would keep the result NaN. For example, with ADD and prev = NaN, value 5 gives 5, and with
    /// prev = 2 the same value gives 7.
    /// </summary>
    public void Apply(float value_, ref float prevValue)
    {
        // определяем, как именно применять изменение - изменять предыдущее
        // значение, или устанавливать новое
        if (operator_ == ActorOperator.ASSIGN || float.IsNaN(prevValue))
        {
            prevValue = value_;
        }
        else
        {
            prevValue += value_;
        }
    }
    
    #endregion
    
}
