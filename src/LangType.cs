/*
 * Eleven language codes numbered from 1 (RU=1 to CN=11); 0 matches no member.
 */
using UnityEngine;

public enum LangType
{
    RU = 1,
    EN,
    FR,
    DE,
    PT,
    IT,
    ES,
    TR,
    KR,
    JP,
    CN
}
