/*
 * Keeps a current and a previous data structure, both created by Init, which must run first.
 * OnBeforeUpdate stores what GetDataStructure returns as the old value. OnDataUpdate then passes
 * old and current to every listener.
 */
using System;

public class BaseDataStructure
{

}

public class BaseDataController<T> where T : IDataStructure<T>, new() {

    public event Action<T, T> DataUpdate;

    protected T oldDataStructure;
    protected T dataStructure;


    public virtual void Init() {
        oldDataStructure = new T();
        dataStructure = new T();
    }


    protected virtual void OnBeforeUpdate() {
        oldDataStructure = dataStructure.GetDataStructure();
    }

    protected virtual void OnDataUpdate() {
        if (DataUpdate != null) {
            DataUpdate.Invoke(oldDataStructure, dataStructure);
        }
    }

    public void AddDataListener(Action<T, T> listener) {
        DataUpdate += listener;
    }

    public void RemoveDataListener(Action<T, T> listener) {
        DataUpdate -= listener;
    }

    public T GetCurrentDataStructure() {
        return dataStructure;
    }

}
