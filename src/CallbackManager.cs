/*
 * Loads rows from the Callbacks CSV. Each row pairs a method name with an optional requirement.
 * The named method is called on this manager through Unity's Invoke with zero delay, either when
 * the requirement completes or when Invoke(id) is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class CallbackManager : DataManager<CallbackManager> {
	protected override void OnLoadCSV (){
		csvFilename = "Callbacks";
	}
	
	protected override void OnLoadCSVItem (Dictionary<string, string> data){
		CallbackData callbackData = AddItem<CallbackData>(GetString(data, "CALLBACK"));
		callbackData.callback = GetString(data, "CALLBACK");
		callbackData.requirement = RequirementManager.instance.GetRequirement(data);
		if (callbackData.requirement != null)
		{
			// The delegate captures this row's callbackData, so each requirement fires only its
			// own callback.
			callbackData.requirement.OnComplete += delegate(Requirement req) {
				CallbackManager.instance.Invoke(callbackData.callback, 0f);
			};
		}
	}

	public void Invoke (string id) {
		CallbackData data = GetItem(id) as CallbackData;
		CallbackManager.instance.Invoke(data.callback, 0f);
	}
	
	public Requirement GetCallbackRequirement (string id){
		CallbackData data = GetItem(id) as CallbackData;
		return data.requirement;
	}

	public void ShowRateInMain()
	{

	}

	public void ShowRate()
	{
		ETCUIController.instance.Show<UIRateUs>(null);
	}

}
