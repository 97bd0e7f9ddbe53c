using UnityEngine;

public class GlobalControlPanel : Element2D
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    { 

    }

    private void Awake()
    {
         
    }

}
