/*
 * PanelBase subclass whose Start and Update hooks are empty, so it adds no behavior.
 */
using UnityEngine;
using Zenrilin.Model;

public class BaitPanel : PanelBase
{
    void Start()
    {
    }

    void Update()
    {
    }
}
