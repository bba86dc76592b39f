-- users: the player and the riders that missions name (criteria win/..., joinAI). login: 1 in, 0 logged out, -1 signed out.
INSERT INTO users VALUES ('player1','레이서',1,5000,0,'1',1), ('bolt','볼트',12,0,0,'1',0), ('layb','레이비',15,0,0,'1',0);
-- missions: reward 'kpoint:exp' first clear / replay; comment and tip texts 'KOR:ENG'; mis_type tips 'sprite^text|...'; joinAI 'userid:model'.
INSERT INTO missions VALUES
(1,'MSpeed','Dream','300:50/20:5','한 바퀴를 완주하세요:Finish the race','play/','tip_01^부스터를 모으세요:Fill the booster|tip_02^드리프트로 달리세요:Drift through corners',''),
(2,'MSmart','Exciting','400:70/40:10','퀴즈를 맞혀 메달을 얻으세요:Answer a quiz to win a medal','coin/1','tip_05^문제를 잘 보세요:Read the quiz|tip_06^정답 문으로 가세요:Drive through the right gate|tip_07^메달을 모으세요:Collect medals',''),
(3,'MSpeed','Rally','500:90/60:15','3위 안에 드세요:Finish in the top 3','rank/3','tip_03^코너를 안쪽으로 도세요:Take the inside line',''),
(4,'MSmart','Forest','600:110/80:20','메달 3개를 모으세요:Collect 3 medals','coinEnd/3','',''),
(5,'MSpeed','IceCream','700:130/100:25','볼트를 이기세요:Beat Bolt','win/bolt','tip_12^상대를 앞서세요:Stay ahead of your rival','bolt:5'),
(6,'MSmart','Circus','800:150/120:30','볼트를 2번 부딪치세요:Bump Bolt twice','hit/2','tip_08^상대를 부딪치세요:Bump your rival','bolt:5'),
(7,'MSpeed','Sky','900:170/140:35','2위 안에 드세요:Finish in the top 2','rank/2','',''),
(8,'MSmart','Square','1000:190/160:40','메달 1개를 뺏으세요:Steal a medal','steel/1','tip_09^메달을 뺏으세요:Steal medals from rivals',''),
(9,'MSpeed','Dream','1100:210/180:45','1위를 하세요:Win the race','rank/1','',''),
(10,'MSmart','Exciting','1200:230/200:50','2위 안에 드세요:Finish in the top 2','rank/2','',''),
(11,'MSpeed','Rally','1300:250/220:55','레이비를 이기세요:Beat Layb','win/layb','','layb:1'),
(12,'MSmart','Forest','1400:270/240:60','레이비를 3번 부딪치세요:Bump Layb 3 times','hitEnd/3','','layb:1'),
(13,'MSpeed','IceCream','1500:290/260:65','1위를 하세요:Win the race','rank/1','',''),
(14,'MSmart','Circus','1600:310/280:70','메달 2개를 뺏으세요:Steal 2 medals','steelEnd/2','',''),
(15,'MSpeed','Sky','1700:330/300:75','볼트를 이기세요:Beat Bolt','win/bolt','','bolt:5'),
(16,'MSmart','Square','1800:350/320:80','메달 5개를 모으세요:Collect 5 medals','coinEnd/5','',''),
(17,'MSpeed','Dream','1900:370/340:85','1위를 하세요:Win the race','rank/1','',''),
(18,'MSmart','Exciting','2000:390/360:90','1위를 하세요:Win the race','rank/1','',''),
(19,'MSpeed','Rally','2100:410/380:95','레이비를 이기세요:Beat Layb','win/layb','','layb:1'),
(20,'MSmart','Forest','2200:430/400:100','메달 7개를 모으세요:Collect 7 medals','coinEnd/7','','');
-- cars of a user: carid is the index into LoadingMain.aiModelName (0 Morning, 5 K5); part -1 = none.
INSERT INTO cars VALUES ('player1',0,-1,-1,-1,-1,-1,-1,'1 1 1',90,20,8,800,0,0,0,0), ('player1',5,-1,-1,-1,-1,-1,-1,'1 1 1',100,24,9,900,0,0,0,0);
-- upgrade table: stat values and cost of each level.
INSERT INTO upgrades VALUES (0,1,95,22,9,900,3,3,3,3,500,500,500,500), (0,2,100,24,10,1000,3,3,3,3,1000,1000,1000,1000), (0,3,105,26,11,1100,3,3,3,3,1500,1500,1500,1500),
(5,1,105,26,10,1000,3,3,3,3,600,600,600,600), (5,2,110,28,11,1100,3,3,3,3,1200,1200,1200,1200), (5,3,115,30,12,1200,3,3,3,3,1800,1800,1800,1800);
-- parts: type 0 bumper, 1 wheel, 2 muffler, 3 spoiler, 4 colour, 5 decal; name 'KOR:ENG'; price in kpoint.
INSERT INTO parts VALUES (101,0,0,'레인저:Ranger',300), (102,0,0,'재스퍼:Jasper',600), (111,0,5,'프리덤:Freedom',300), (112,0,5,'코드레드:Code Red',600), (21,1,0,'건메탈:Gunmetal',400), (22,1,0,'바벳:Barbette',700), (23,1,5,'플라워:Flower',400), (24,1,5,'스톰:Storm',700), (5,2,0,'실버블래스터:Silver Blaster',500), (6,2,0,'골드블래스터:Gold Blaster',800), (201,2,5,'브레이브:Brave',500), (202,2,5,'아스트로:Astro',800), (1,3,0,'엔젤윙:Angel Wing',600), (2,3,0,'데빌윙:Devil Wing',900), (301,3,5,'스왈로:Swallow',600), (302,3,5,'서펜트:Serpent',900), (401,4,0,'레드:Red',700), (402,4,0,'블루:Blue',1000), (451,4,5,'옐로:Yellow',700), (452,4,5,'블랙:Black',1000), (501,5,0,'챔피언스:Champions',800), (502,5,0,'트윙클스타:Twinkle Star',1100), (503,5,5,'볼트:Bolt',800), (504,5,5,'러블리하트:Lovely Heart',1100);
-- level table: total exp that takes a user past each level.
INSERT INTO level_exp VALUES (1,100), (2,300), (3,600), (4,1000), (5,1500), (6,2100), (7,2800), (8,3600), (9,4500), (10,5500), (11,6600), (12,7800), (13,9100), (14,10500), (15,12000), (16,13600), (17,15300), (18,17100), (19,19000), (20,21000), (21,23100), (22,25300), (23,27600), (24,30000), (25,32500), (26,35100), (27,37800), (28,40600), (29,43500), (30,46500), (31,49600), (32,52800), (33,56100), (34,59500), (35,63000), (36,66600), (37,70300), (38,74100), (39,78000), (40,82000);
