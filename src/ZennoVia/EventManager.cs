/*
 * Keeps a list of callbacks per event type and calls them in order when that type is posted.
 * AddListener creates the list on first use; PostNotification walks a copy of it and skips
 * callbacks whose target is a destroyed Unity object.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZennoVia {
    public class EventManager : MonoBehaviour {
        public delegate void OnEvent(EnumList.EVENT_TYPE eventType, Component sender, object param = null);

        Dictionary<EnumList.EVENT_TYPE, List<OnEvent>> listeners = new Dictionary<EnumList.EVENT_TYPE, List<OnEvent>>();

        public void AddListener(EnumList.EVENT_TYPE eventType, OnEvent listener) {
            List<OnEvent> list;
            if (!listeners.TryGetValue(eventType, out list)) {
                list = new List<OnEvent>();
                listeners.Add(eventType, list);
            }
            // No duplicate check: adding the same delegate twice makes it run twice per post, and
            // RemoveListener removes one copy per call.
            list.Add(listener);
        }

        public void RemoveListener(EnumList.EVENT_TYPE eventType, OnEvent listener) {
            List<OnEvent> list;
            if (listeners.TryGetValue(eventType, out list)) {
                list.Remove(listener);
            }
        }

        // 지정한 이벤트만 남기고 모든 리스너를 지운다
        public void RemoveAllExceptEvent(EnumList.EVENT_TYPE eventType) {
            List<EnumList.EVENT_TYPE> keys = new List<EnumList.EVENT_TYPE>(listeners.Keys);
            foreach (EnumList.EVENT_TYPE key in keys) {
                if (key != eventType) {
                    // The whole list for each other type goes, so later AddListener calls start
                    // new lists.
                    listeners.Remove(key);
                }
            }
        }

        // 등록 시점의 목록으로 전달한다: 전달 중에 리스너가 추가, 삭제되어도 안전하다
        public void PostNotification(EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
            List<OnEvent> list;
            if (!listeners.TryGetValue(eventType, out list)) {
                return;
            }
            foreach (OnEvent listener in list.ToArray()) {
                Object target = listener.Target as Object;
                // A destroyed UnityEngine.Object compares equal to null while still being an
                // Object, so this skips callbacks whose owner is gone; static callbacks have a
                // null Target, fail the is test and still run.
                if (listener.Target is Object && target == null) {
                    continue;
                }
                listener(eventType, sender, param);
            }
        }
    }
}
