using System;
using System.Collections.Generic;

/// <summary>
/// Keeps a base config and a calculated config. Modifiers are grouped by operator and combined over
/// the base, and the result is written to the calculated config.
/// </summary>
[Serializable]
public class ActorConfMgr
{
    #region API

    /// <summary>
    /// Reading gives the calculated config. Assigning copies into the base only, so the new values
    /// show up only after the next commit.
    /// </summary>
    public ActorConf conf
    {
        get { return _modifiedConf; }
        set { value.CopyTo(_originalConf); }
    }

    #endregion
                         
    #region Конструктор
     
    public ActorConfMgr(ActorsResolver resolver, Actor actor)
    {
        this.actor = actor;
        _resolver   = resolver;

        #region Предварительная инициализация модификаторов
     
        // One list per ActorOperator value; this assumes operator_ cast to int is always below 3.
        int opsCount = 3;
        _modifications = new List<List<ActorModification>>(opsCount);
        
        for (int i = 0; i < opsCount; ++i)
        {
            _modifications.Add(new List<ActorModification>());
        }
       
        #endregion
                  
        #region Предварительная инициализация временных данных

        ActorConfCalculator.PrepareAccumulateValues(ref _accumulateValues);

        #endregion
        // Конец Конструктор
    }

    #endregion
    
    #region Поля

    ActorConf                                       _originalConf = new ActorConf();
    ActorConf                                       _modifiedConf = new ActorConf();
    bool                                            _modificateNextUpdate;

    List<List<ActorModification>>                   _modifications;
    ActorsResolver                                  _resolver;

    #region Временные данные
     
    /// <summary>
    /// These scratch configs are static, so every manager shares them; commits must not run at the
    /// same time or be nested.
    /// </summary>
    static ActorConf                                _tmpOldConf;
    static ActorConf                                _tmpNewConf;

    /// <summary>
    /// Static and shared by every instance, and cleared again at the start of each accumulation
    /// pass.
    /// </summary>
    static List<List<float>>                        _accumulateValues = null;

    #endregion

    #endregion
    #region Свойства

    ActorConf _tmpOldConfProxy
    {
        get
        {
            if (_tmpOldConf == null)
            {
                _tmpOldConf = new ActorConf();
            }
            return _tmpOldConf;
        }
        set
        {
            _tmpOldConf = value;
        }
    }

    ActorConf _tmpNewConfProxy
    {
        get
        {
            if (_tmpNewConf == null)
            {
                _tmpNewConf = new MutableActorConf();
            }
            return _tmpNewConf;
        }
        set { _tmpNewConf = value; }
    }
    
    Actor actor {get;set;}
    #endregion

    #region Методы

    /// <summary>
    /// Ignores null and duplicates; a change only marks the manager for recalculation on the next
    /// Update.
    /// </summary>
    public void AddModification(ActorModification modification)
    {
        // NOTE: если этот метод будет дергаться каждый кадр
        // для одного и того же конфига, нужно будет 
        // озаботиться оптимизацией, сделать более умную
        // структуру данных
        if (modification == null)
            return; // корректно обрабатываем null
        var modsByOp = _modifications[(int)modification.operator_];
        if (!modsByOp.Contains(modification))
        {
            modsByOp.Add(modification);
            _modificateNextUpdate = true;
        }
    }

    /// <summary>
    /// Unlike AddModification, a null argument here throws when operator_ is read.
    /// </summary>
    public void RemoveModification(ActorModification modification)
    {
        // NOTE: если этот метод будет дергаться каждый кадр
        // для одного и того же конфига, нужно будет 
        // озаботиться оптимизацией, сделать более умную
        // структуру данных
        var modsByOp = _modifications[(int)modification.operator_];
        if (modsByOp.Contains(modification))
        {
            modsByOp.Remove(modification);
            _modificateNextUpdate = true;
        }
    }
    
    public void Update()
    {
        if (_modificateNextUpdate)
        {
            CommitModifications();
        }
    }

    /// <summary>
    /// Commits first so that pending changes are included, then makes the calculated values the new
    /// base and drops every modifier. After this, removing an old modifier has no effect.
    /// </summary>
    public void ApplyModifications()
    {
        // полный пересчет конфига, запекание модификаторов
        // в качестве соуса используется базовый конфиг
        // NOTE: это самый кровожадный метод, в котором
        // выделяется наибольшее количество трупов из-под
        // созданных объектов, которые почистит потом
        // сборщик мусора. Использовать этот метод по минимуму.

        // Именно в этом методе мы обязаны обработать
        // актуальную ситуацию обнуления какого-либо
        // модификатора целиком и полностью 
        CommitModifications();
                
        #region Запекание модификаторов

        _modifiedConf.CopyTo(_originalConf);
        for (int i = 0; i < _modifications.Count; ++i)
        {
            _modifications[i].Clear();
        }

        #endregion
    }
    
    void AccumulateValues()
    {
        ActorConfCalculator.PrepareAccumulateValues(ref _accumulateValues);
            for (int i = 0; i < _modifications.Count; ++i)
            {
                ActorConfCalculator.AccumulateValues(_accumulateValues, _modifications[i]);
            }
    }

    /// <summary>
    /// Does nothing for a dead actor, and the dirty flag stays set, so the change is retried on
    /// later updates.
    /// </summary>
    public void CommitModifications()
    {
        if (!actor.isAlive)
            return;

        #region Инициализация временных компонентов

        // Keeps the previous calculated values so each property's old value can be compared with
        // its new value.
        _modifiedConf.CopyTo(_tmpOldConfProxy);
        // The calculation starts again from the base values each time, so modifiers never build up
        // across commits.
        _originalConf.CopyTo(_tmpNewConfProxy);

        #region Фаза аккумулирования значений каждого модификатора

        AccumulateValues();

        #endregion 

        #endregion

        #region Фаза применения отношений и округлений

        #region Общий цикл вычислений конфига


        // NOTE: этот цикл не использует кэш-деревья
        // с иерархиями вложенности свойств одних
        // от других, поскольку данный конфиг-менеджер
        // по своей архитектуре не интегрирован с
        // основным конфигом, а только покрывает подсчет
        // временного конфига

        for (int i = 0; i < _accumulateValues.Count; ++i)
        {
            #region Общий цикл подсчета параметров модификатора

            ActorProperty property_ = (ActorProperty)i;
            
            // The loop runs over the accumulated entries and casts each index to ActorProperty, so
            // their count must match the enum.
            ActorConfCalculator.CalculateActorProperty(property_, _accumulateValues, _tmpNewConfProxy, actor.GetState().originTeam == Team.HEROES);

            if (_resolver.events.OnActorPropertyChange.ContainsKey(property_))
            {
                float oldValue = _tmpOldConfProxy.propertyByType(property_);
                float newValue = _tmpNewConfProxy.propertyByType(property_);
                
                // An event fires only when the value actually changes; a property whose old and
                // new values are both NaN fires on every commit, because NaN is never equal to
                // itself.
                if (oldValue != newValue)
                {
                    LangUtils.InvokeEvent(_resolver.events.OnActorPropertyChange[property_], actor, oldValue, newValue);
                }
            }

            #endregion
        }

        #endregion

        #endregion
        #region Окончательное запекание временных результатов

        // запекание временного конфига в основной
        _tmpNewConfProxy.CopyTo(_modifiedConf);

        #endregion

        #region Финальная фаза обработки

        // The flag is cleared only after a successful commit on a living actor.
        _modificateNextUpdate = false; 

        #endregion

        // конец метода CommitModifications
    }
    #endregion

    // Конец класса ActorConfMgr
}
