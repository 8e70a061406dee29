/*
 * Sends chat messages to a chat-completions web API and keeps the conversation in ContextList,
 * with a system entry at index 0. PostMsg trims old history, wraps the user's text with the
 * character prompt and reply language, appends it, and starts a coroutine. The coroutine posts the
 * whole list as JSON and, on success, appends the first reply and passes its text to the callback.
 * ChangeUseModel maps the enum to the model string placed in each request.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class OpenAIClient : MonoBehaviour
{
    public enum OpenAIModels
    {
        [InspectorName("gpt-3.5-turbo")]
        gpt_3_5_turbo,
        [InspectorName("gpt-4-turbo")]
        gpt_4_turbo,
        [InspectorName("gpt-4o")]
        gpt_4o
    }
    public static OpenAIClient Instance;

    [TextArea]
    [Header("角色设定")]
    public string CharacterPrompt = "";
    [Header("使用模型")]
    public OpenAIModels UseModel = OpenAIModels.gpt_4o;
    /// <summary>
    /// Only ChangeUseModel updates this string, so setting UseModel in the Inspector alone doesn't
    /// change the model that is sent.
    /// </summary>
    private string Model = "gpt-4o";
    [Header("回复语言")]
    [SerializeField] protected string ReplyLanguage = "中文";

    [Header("上下文保留数")]
    [SerializeField] protected int m_HistoryKeepCount = 15; // 需要保留的上下文数
    public string m_SystemSetting = string.Empty; // 系统设定

    /// <summary>
    /// Serialized directly as the request's messages, so the list order is the conversation order.
    /// </summary>
    [SerializeField] public List<SendData> ContextList = new List<SendData>();

    /// <summary>
    /// The field names role and content match the JSON keys, because JsonUtility serializes by
    /// field name.
    /// </summary>
    [System.Serializable]
    public class SendData
    {
        [SerializeField] public string role; // 角色
        [SerializeField] public string content; // 内容
        public SendData() { }
        public SendData(string _role,string _content)
        {
            role = _role;
            content = _content;
        }
    }

    [System.Serializable]
    public class PostData
    {
        [SerializeField] public string model; // 使用的模型
        [SerializeField] public List<SendData> messages; // 消息
        [SerializeField] public float temperature = 0.7f; // 温度
        public PostData() { }
    }

    /// <summary>
    /// JsonUtility fills only fields whose names match keys in the response and ignores the rest.
    /// </summary>
    [System.Serializable]
    public class MessageBack
    {
        public string id; // 消息id
        public string created; // 消息创建时间
        public string model; // 使用的模型
        public List<MessageBody> choices; // 返回的消息
    }

    [System.Serializable]
    public class MessageBody
    {
        public Message message; // 消息
        public string finish_reason; // 结束原因
        public string index; // 下标
    }

    [System.Serializable]
    public class Message
    {
        public string role; // 角色
        public string content; // 内容
    }
    /// <summary>
    /// Removes the oldest entries after the system message at index 0 until at most
    /// m_HistoryKeepCount entries follow it.
    /// </summary>
    public virtual void CheckContextCount()
    {
        // Example with the default of 15: a list of 18 shrinks to 16, removing the two oldest
        // non-system entries.
        while (ContextList.Count > m_HistoryKeepCount + 1)
        {
            ContextList.RemoveAt(1);
        }
    }

    [SerializeField] public Stopwatch stopwatch = new Stopwatch();
    [SerializeField] public string apiKey = "";
    [SerializeField] private string apiUrl = "https://api.openai.com/v1/chat/completions"; // API 接口地址

    private void Start()
    {
        if(OpenAIClient.Instance == null)
        {
            Instance = this;
        }

        // Added in Start so it sits at index 0, which CheckContextCount never removes. A message
        // posted before Start would take that slot instead.
        ContextList.Add(new SendData("system", m_SystemSetting));
        apiKey = "";
    }

    IEnumerator GetGPTResponse(string prompt,System.Action<string> callback)
    {
        // Times the whole round trip, including parsing and the callback; error responses also
        // reach the Stop below.
        stopwatch.Restart();
        using (UnityWebRequest request = new UnityWebRequest(apiUrl, "POST"))
        {
            // The list is passed by reference, so the request already holds the user message added
            // in PostMsg.
            PostData data = new PostData()
            {
                model = Model,
                messages = ContextList,
            };
            string json = JsonUtility.ToJson(data).Trim();
            //主要就是两步
            var bodyRaw = System.Text.Encoding.UTF8.GetBytes(json); // 设置内容格式
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("Authorization", "Bearer " + apiKey);

            yield return request.SendWebRequest();

            // Network and HTTP errors only log the response body; the callback is not called and
            // no reply is stored.
            if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
            {
                UnityEngine.Debug.LogError(request.downloadHandler.text);
            }
            else
            {
                //获取回复的那条消息，注意回复可能会有多条，取第一条就行了
                var res = JsonUtility.FromJson<MessageBack>(request.downloadHandler.text);

                // An empty choices list also skips the callback, leaving the user message as the
                // last context entry.
                if (res != null && res.choices.Count > 0)
                {
                    var content = res.choices[0].message.content;
                    // 将回复保存为上下文
                    ContextList.Add(new SendData("assistant", content));
                    callback(content);
                }
            }
        }
        stopwatch.Stop();
    }

    public void PostMsg(string _msg, System.Action<string> _callback)
    {
        // Trimming happens before the new entries are added. After a reply, the list can hold the
        // system entry, the keep count and 2 more, which is 18 with the default of 15.
        CheckContextCount();
        // Each stored user entry repeats the character prompt and reply language, so both recur
        // throughout the history.
        string newMsg = "首先是你所扮演的角色设定：" + CharacterPrompt + " 然后是我的提问或对话：" + _msg + " 最后使用该语言进行回答：" + ReplyLanguage;
        ContextList.Add(new SendData("user", newMsg));
        StartCoroutine(GetGPTResponse(newMsg, _callback));
    }

    public void ChangeUseModel(int index)
    {
        // An index outside the enum leaves Model at its previous string.
        UseModel = (OpenAIModels)index;

        switch (UseModel)
        {
            case OpenAIModels.gpt_3_5_turbo:
                {
                    Model = "gpt-3.5-turbo";
                }
                break;
            case OpenAIModels.gpt_4_turbo:
                {
                    Model = "gpt-4-turbo";
                }
                break;
            case OpenAIModels.gpt_4o:
                {
                    Model = "gpt-4o";
                }
                break;
        }
    }
}
