/*
 * Active-record base for database models, building SqlKata queries from the table and tableId
 * values that subclasses set. Connections come from newDB, which by default reuses one DB per
 * thread until its connection reports Broken. disableCacheConnection switches an instance to a
 * fresh DB on every call. Row operations find the key through getId, which reads the property
 * named by tableId by reflection, so subclasses need a public int property with that name. Related
 * models load through belongsTo and hasMany and are kept in a per-instance dictionary. While
 * DB.cache is on, they are also kept in DB's static dictionary.
 */
using HandyControl.Tools;
using SqlKata;
using SqlKata.Execution;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace DalraVan.Modules.Core.Database;

public class BaseModel : BindablePropertyBase, ICloneable
{
    /// <summary>
    /// Serves both as the key column name and as the name of the property that getId reads.
    /// </summary>
    public string tableId = "id";
    /// <summary>
    /// Must be set by the subclass before any query is built, because Query passes it as the table
    /// name.
    /// </summary>
    public string table = null;
    public string driver = null;

    public bool useCacheConnection = true;

    [ThreadStatic]
    private static DB threadDBConnection;
    public static DB newDBConnectionAccess;
    public BaseModel()
    {
    }

    [IgnoreAttribute]
    protected IDictionary<string, object> properties { get; } = new Dictionary<string, object>();

    public BaseModel disableCacheConnection()
    {
        useCacheConnection = false;
        return this;
    }

    /// <summary>
    /// A Closed but not Broken connection is still reused. Only the Broken state causes a
    /// replacement DB to be built and cached for this thread.
    /// </summary>
    public DB newDB()
    {
        if (!useCacheConnection)
        {
            return new DB();
        }
        else
        {
            if (threadDBConnection != null && threadDBConnection.Db().Connection.State != System.Data.ConnectionState.Broken)
            {
                return threadDBConnection;
            }
            return threadDBConnection = new DB();
        }
    }

    public Query Query()
    {
        return newDB().Query(table);
    }

    /// <summary>
    /// Updates only the row whose key equals this instance's current id. An id of 0 targets no
    /// existing row.
    /// </summary>
    public int update(object data)
    {
        int id = getId();
        return Query().Where(tableId, id).Update(data);
    }

    public T find<T>(int id)
    {
        return Query().Where(tableId, id).FirstOrDefault<T>();
    }

    public T first<T>()
    {
        return Query().FirstOrDefault<T>();
    }

    /// <summary>
    /// The last row is taken as the one with the highest key, not by insertion time.
    /// </summary>
    public T last<T>()
    {
        return Query().OrderByDesc(tableId).FirstOrDefault<T>();
    }

    /// <summary>
    /// Each public property of the where object becomes an equality condition. For example, new {
    /// phone = "x", city_id = 3 } gives WHERE phone = 'x' AND city_id = 3 LIMIT 1. An object with
    /// no properties matches the first row of the table.
    /// </summary>
    public T updateOrCreate<T>(object where, object data) where T : BaseModel, new()
    {
        Query query = Query().Limit(1);
        foreach (System.Reflection.PropertyInfo it in where.GetType().GetProperties())
        {
            query.Where(it.Name, it.GetValue(where));
        }

        IEnumerable<T> model = query.Get<T>();
        // No match inserts data and returns the inserted row; a match is updated with data and
        // returned without its values being reloaded.
        if (model.Count() == 0)
        {
            return InsertGet<T>(data);
        }
        else
        {
            T model_item = model.First();
            // The update is keyed by the fetched row's own id, not by this instance's id.
            model_item.update(data);
            return model_item;
        }
    }

    public bool Insert(object data)
    {
        return newDB().Insert(table, data);
    }

    public bool InsertMany(IEnumerable<string> columns, IEnumerable<IEnumerable<object>> valuesCollection)
    {
        return newDB().InsertMany(table, columns, valuesCollection);
    }

    public int getId()
    {
        return getAttribute<int>(tableId);
    }

    public T getAttribute<T>(string key)
    {
        // A key with no matching public property leaves prop null, and the next line throws.
        System.Reflection.PropertyInfo prop = this.GetType().GetProperty(key);
        var value = prop.GetValue(this);
        return (T)value;
    }

    public void setAttribute(string key, Object value)
    {
        System.Reflection.PropertyInfo prop = this.GetType().GetProperty(key);
        prop.SetValue(this, value);
    }

    /// <summary>
    /// Same as InsertGet, but returns only the key of the row read back.
    /// </summary>
    public int InsertGetId<T>(object data) where T : BaseModel
    {
        var obj = InsertGet<T>(data);
        return obj.getId();
    }
    /// <summary>
    /// Reads back the row by the id that the insert's own statement generated, so a row another
    /// client inserts meanwhile is never returned instead.
    /// </summary>
    public T InsertGet<T>(object data)
    {
        // A dictionary goes through SqlKata's dictionary overload, so its keys become columns. Any
        // other object has its properties read as columns.
        long id = data is IReadOnlyDictionary<string, object> rec ? newDB().Query(table).InsertGetId<long>(rec) : newDB().Query(table).InsertGetId<long>(data);
        return newDB().Query(table).Where(tableId, id).First<T>();
    }

    protected T belongsTo<T>(int modelId, string modelKey = "id", T defaultValue = null) where T : BaseModel, new()
    {
        T model = new T();
        // Uses a fresh connection rather than the thread's cached one. When no row matches,
        // defaultValue, which is null unless given, is returned.
        IEnumerable<T> list = model.disableCacheConnection().Query().Where(modelKey, modelId).Get<T>();

        if (list.Count() == 0)
        {
            return defaultValue;
        }
        else
        {
            return list.First();
        }
    }

    protected IEnumerable<T> hasMany<T>(int modelId, string modelKey, int limit = 0)
    where T : BaseModel, new()
    {
        T model = new T();
        // A limit of 0 means no limit. ToList runs the query right away, so the caller gets the
        // rows already loaded.
        return model.disableCacheConnection().Query().Where(modelKey, modelId).When(limit != 0, q => q.Limit(limit)).Get<T>().ToList();
    }

    public bool delete()
    {
        int id = getId();
        // Returns true whether or not a row was actually removed.
        Query().Where(tableId, id).Delete();
        return true;
    }

    public Object Clone()
    {
        // The copy is shallow, so the clone and the original share the same properties dictionary.
        return this.MemberwiseClone();
    }

    /// <summary>
    /// An id of 0 means the row is new. In that case this object's columns are inserted, the
    /// generated key is copied back into this instance, and the freshly read row object is returned
    /// instead of this. Otherwise this object is returned after the update.
    /// </summary>
    public object save<T>()
    {
        int id = getId();
        if (id == 0)
        {
            BaseModel row = InsertGet<T>(this) as BaseModel;
            setAttribute(tableId, row.getId());
            return row;
        }

        // Updates by the tableId column.
        Query().Where(tableId, id).Update(this);
        return this;
    }

    //------------------------------------------------------------
    // Property
    //------------------------------------------------------------
    public void setProperty(string key, object value, bool update = false)
    {
        if (!properties.ContainsKey(key))
        {
            properties.Add(key, value);
        }
        else
        {
            properties[key] = value;
        }
        if (update)
            RaisePropertyChanged(key);
    }

    /// <summary>
    /// fieldId is first given 0, then the id read from value at run time, so a non-null value must
    /// expose an id member. setProperty is then called again, which raises the change notice if
    /// update is set.
    /// </summary>
    public void setPropertyId(string key, object value, Action<int> fieldId, bool update = false)
    {
        if (!properties.ContainsKey(key))
        {
            properties.Add(key, value);
        }
        else
        {
            properties[key] = value;
        }
        fieldId(0);

        if (value != null)
        {
            fieldId(((dynamic)value).id);
        }

        setProperty(key, value, update);
    }

    public T getProperty<T>(string key, Func<T> _default)
    {
        if (!properties.ContainsKey(key))
        {
            // The default is stored on first read, a null included, so the factory runs at most
            // once per key.
            properties[key] = _default();
        }
        return (T)properties[key];
    }

    protected T getRelation<T>(string name, int? _id = null) where T : BaseModel, new()
    {
        // A stored null still counts as missing here, so while _id is given and no row exists,
        // each call queries again.
        T model = getProperty<T>(name, () => null);

        if (model == null && _id != null)
        {
            model = belongsTo<T>(_id.Value);
            setProperty(name, model);
        }

        return model;
    }

    protected T getRelationDefualt<T>(string name, int? _id = null) where T : BaseModel, new()
    {
        if (_id == null)
        {
            return new T();
        }

        // The key combines the table, the id and the relation name, for example "files_12_owner".
        // This lets instances share loaded relations while DB.cache is on.
        string key = table + "_" + _id + "_" + name;
        if (DB.cache)
        {
            if (DB.cacheProperties.ContainsKey(key))
            {
                return (T)DB.cacheProperties[key];
            }
        }

        T model = getRelation<T>(name, _id);
        if (DB.cache)
        {
            DB.cacheProperties[key] = model;
        }
        return model;
    }

    /// <summary>
    /// Loads the row with this instance's id and copies every writable property and public field
    /// onto this instance, including table, tableId and useCacheConnection. It also returns the
    /// loaded instance.
    /// </summary>
    public T refresh<T>() where T : BaseModel, new()
    {
        var n_model = new T().find<T>(getId());
        foreach (var prop in typeof(T).GetProperties())
        {
            if (prop.CanWrite)
            {
                prop.SetValue(this, prop.GetValue(n_model));
            }
        }

        foreach (var field in typeof(T).GetFields())
        {
            field.SetValue(this, field.GetValue(n_model));
        }

        return n_model;
    }

}
