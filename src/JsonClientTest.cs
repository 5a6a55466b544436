/*
 * Exercises a JsonTCPClient of OpModel against a local server on port 11500. Start connects and
 * routes the client's debug, error and message events to the Unity console, Update pumps the
 * client every frame and sends a fixed OpModel on every 30th frame, and OnDestroy disconnects.
 */
using UnityEngine;
using Norvelia.Core.Client.TCP;
using Norvelia.Core.Shared.Models.Client;
using Norvelia.Core.Client.Modules;

public class JsonClientTest : MonoBehaviour
{
    //------------------------------------------------------------------------
    // PRIVATE                                                                                            
    //------------------------------------------------------------------------

    private JsonTCPClient<OpModel> client;

    void Start()
    {
        client = new JsonTCPClient<OpModel>();

        client.Connect("localhost", 11500);

        client.OnDebugMessage += Debug.Log;
        client.OnError += Debug.LogException;
        client.OnMessageRecieved += Client_OnMessageRecieved;
    }

    private void Client_OnMessageRecieved(OpModel obj)
    {
        Debug.Log(Manager.Serialize(obj));
    }

    void Update()
    {
        client.Update();

        // Sends when frameCount is divisible by 30, so at 60 frames per second this runs twice a
        // second.
        if (Time.frameCount % 30 == 0)
        {
            client.SendMessage(new OpModel()
            {
                Action = "123213",
                ApplicationId = "qweqwedf",
                Data = "qweqwe",
                OrganizationId = "asdasdasd",
                Token = "token",
                UserId = "userId"
            });
        }
    }

    void OnDestroy()
    {
        client.Disconnect();
    }
}
