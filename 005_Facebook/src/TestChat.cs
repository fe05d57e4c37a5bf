/*
 * Registers a DummyChatService as the IChatService and initialises the attached ChatViewController
 * with 0 and that service.
 */
using UnityEngine;
using Evolution;
using Evolution.Chat;

public class TestChat : MonoBehaviour
{
    void Start()
    {
        var chatService = Singleton<ServiceContainer>.Instance.AddService<IChatService>(new DummyChatService());
        
        GetComponent<ChatViewController>().Init(0, chatService);
    }
    
    // Update is called once per frame
    void Update () {
	
	}
}
