/*
 * Queues objects and renders each one once through a dedicated camera, one per frame. cache only
 * appends. Update starts the coroutine when it is idle and the queue is non-empty, and the routine
 * clears its busy flag once the queue drains, so objects added during a run are handled by the
 * same loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GPUCacher : MonoBehaviour
{
    public RenderTexture _renderTexture;
    public Camera _camera;

    static GPUCacher _instance;
    List<GameObject> _gameObjectQueue = new List<GameObject>();
    bool _isRoutineActive;

    public static void cache(GameObject go)
    {
        instance._gameObjectQueue.Add(go);
    }

    IEnumerator cacheRoutine()
    {
        _isRoutineActive = true;
        while (_gameObjectQueue.Count>0)
        {
           GameObject go =  _gameObjectQueue[0];
           _gameObjectQueue.RemoveAt(0);
           // Destroyed objects compare equal to null in Unity and are skipped without waiting a
           // frame.
           if (go == null) continue;
           _camera.transform.position = go.transform.position + new Vector3(Random.Range(0.0f, 100.0f), 50, 50);
            _camera.transform.LookAt(go.transform);
            _camera.Render();
            yield return new WaitForEndOfFrame();
        }
        _isRoutineActive = false;
    }

    void Update() 
    {
        if (!_isRoutineActive && _gameObjectQueue.Count > 0)
        {
            StartCoroutine(cacheRoutine());
        }
    }


    public static GPUCacher instance
    {
        get
        {
            if (_instance == null) _instance = FindObjectOfType<GPUCacher>();
            return _instance;
        }


    }
}
